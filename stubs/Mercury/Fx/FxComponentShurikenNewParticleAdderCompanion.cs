// Stand-in for the game's effects FxComponentShurikenNewParticleAdderCompanion.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdderCompanion
	{
	}
}
