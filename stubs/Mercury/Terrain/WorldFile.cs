// Stand-in for the game's terrain renderer WorldFile.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldFile
	{
		public static string WorldFileExtension;

		public static bool ExportWorldMap(string arg0, Cyrotor.Mercury.Terrain.IWorldMapProvider arg1, byte[] arg2)
		{
			return default;
		}

		public static Cyrotor.Mercury.Terrain.TerrainSaveDescriptor GetTerrainSaveDescriptor(string arg0)
		{
			return default;
		}

		public static Cyrotor.Mercury.Data.Simulation.TerrainSave ImportWorldMap(Cyrotor.Framework.Guid arg0)
		{
			return default;
		}

		public static Cyrotor.Mercury.Data.Simulation.TerrainSave ImportWorldMap(string path)
		{
			return default;
		}
	}
}
