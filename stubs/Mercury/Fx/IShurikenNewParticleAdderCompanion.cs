// Stand-in for the game's effects IShurikenNewParticleAdderCompanion.
namespace Cyrotor.Mercury.Fx
{
	public interface IShurikenNewParticleAdderCompanion
	{
	}
}
