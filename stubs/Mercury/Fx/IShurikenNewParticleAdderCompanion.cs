// Stand-in for the effects system's contract of an object that feeds particles to the particle adder.
namespace Cyrotor.Mercury.Fx
{
	public interface IShurikenNewParticleAdderCompanion
	{
		void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel);
	}
}
