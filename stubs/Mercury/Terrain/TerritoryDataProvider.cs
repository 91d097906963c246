// Stand-in for the game's terrain renderer TerritoryDataProvider.
namespace Cyrotor.Mercury.Terrain
{
	public class TerritoryDataProvider
	{
		public static void Load()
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
