// Stand-in for the game's effects CPUShurikenNewParticle.
namespace Cyrotor.Mercury.Fx
{
	public struct CPUShurikenNewParticle
	{
		public float EvolveTime;
		public int EvolverIndex;
		public dynamic Particle;

		public static Cyrotor.Mercury.Fx.CPUShurikenNewParticle DefaultValue()
		{
			return default;
		}
	}
}
