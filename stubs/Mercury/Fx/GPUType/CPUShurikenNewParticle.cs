// Stand-in for the effects system's particle built on the CPU.
namespace Cyrotor.Mercury.Fx.GPUType
{
	public struct CPUShurikenNewParticle
	{
		public float EvolveTime;
		public int EvolverIndex;
		public ShurikenNewParticle Particle;

		public static CPUShurikenNewParticle DefaultValue()
		{
			CPUShurikenNewParticle particle = default(CPUShurikenNewParticle);
			particle.Particle.Color = UnityEngine.Color.white;
			particle.Particle.Size = UnityEngine.Vector3.one;
			particle.Particle.LifetimeMultiplier = 1f;
			return particle;
		}
	}
}
