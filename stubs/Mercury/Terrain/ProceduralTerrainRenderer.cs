// Stand-in for the game's terrain renderer ProceduralTerrainRenderer (inert): its shader names are loaded on demand.
namespace Cyrotor.Mercury.Terrain
{
	public class ProceduralTerrainRenderer
	{
		public static class ShaderStrings
		{
			public static bool Loaded { get; private set; }

			public static void Load()
			{
				ShaderStrings.Loaded = true;
			}
		}
	}
}
