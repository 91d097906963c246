// Stand-in for the terrain effects' selector of level-build effects, which follows the global era.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public static class FxEvolverDescriptorLevelBuildSelector
	{
		public static int GlobalEra { get; private set; }

		public static void UpdateGlobalEra(int globalEraIndex)
		{
			FxEvolverDescriptorLevelBuildSelector.GlobalEra = globalEraIndex;
		}
	}
}
