// Stand-in for the game's effects FxComponentShurikenNewParticleAdderCompanion.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdderCompanion : Cyrotor.Graphics.LoadableBehaviour, IShurikenNewParticleAdderCompanion
	{
		public virtual void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel)
		{
		}

		protected virtual bool AutoRegisterOnLoad()
		{
			return default;
		}
	}
}
