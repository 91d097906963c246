// Stand-in for the game's data TerritoryDatabase.
namespace Cyrotor.Mercury.Data.World
{
	public class TerritoryDatabase
	{
		public int TerritoryCount;

		public int GetFreeTerritoryIndex()
		{
			return default;
		}

		public Cyrotor.Mercury.Data.World.Territory GetTerritory(int arg0)
		{
			return default;
		}

		public void Load(object arg0)
		{
		}

		public void RepackTerritories(object arg0)
		{
		}

		public void SetHexagonTerritory(Cyrotor.Hexagon.OffsetCoords arg0, int arg1, int arg2)
		{
		}

		public void SetTerritoryBiome(int arg0, int arg1)
		{
		}

		public void SetTerritoryContinent(int arg0, int arg1, bool arg2)
		{
		}

		public void Unload()
		{
		}
	}
}
