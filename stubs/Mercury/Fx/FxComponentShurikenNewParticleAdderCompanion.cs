// Stand-in for the effects system's component base that feeds particles to the particle adder.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Fx
{
	public abstract class FxComponentShurikenNewParticleAdderCompanion : LoadableBehaviour, IShurikenNewParticleAdderCompanion
	{
		public abstract void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel);

		protected virtual bool AutoRegisterOnLoad()
		{
			return true;
		}
	}
}
