// Stand-in for the game's effects IShurikenNewParticleAdderCompanion.
namespace Cyrotor.Mercury.Fx
{
	public interface IShurikenNewParticleAdderCompanion
	{
		void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel);
	}
}
