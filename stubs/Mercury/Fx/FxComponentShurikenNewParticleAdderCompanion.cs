// Stand-in for the game's effects FxComponentShurikenNewParticleAdderCompanion.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdderCompanion
	{
		public static void Load()
		{
		}

		public static void OnDisable()
		{
		}

		public static bool ResolveDependencies()
		{
			return default;
		}

		public static void Unload()
		{
		}
	}
}
