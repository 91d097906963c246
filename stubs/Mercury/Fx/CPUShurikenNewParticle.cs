// Stand-in for the game's effects CPUShurikenNewParticle.
namespace Cyrotor.Mercury.Fx
{
	public struct CPUShurikenNewParticle
	{
	}
}
