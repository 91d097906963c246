// Stand-in for the game's data TerritoryDatabase: holds the territories set on it.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Data.World
{
	public class TerritoryDatabase
	{
		public int TerritoryCount;

		private readonly List<Territory> territories = new List<Territory>();

		public int GetFreeTerritoryIndex()
		{
			return default;
		}

		public Cyrotor.Mercury.Data.World.Territory GetTerritory(int territoryIndex)
		{
			if (territoryIndex < 0)
			{
				return null;
			}
			while (this.territories.Count <= territoryIndex)
			{
				this.territories.Add(new Territory());
			}
			return this.territories[territoryIndex];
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

		public void SetTerritoryBiome(int territoryIndex, int biomeIndex)
		{
			Territory territory = this.GetTerritory(territoryIndex);
			if (territory != null)
			{
				territory.BiomeIndex = biomeIndex;
			}
		}

		public void SetTerritoryContinent(int territoryIndex, int continentIndex, bool isOcean)
		{
			Territory territory = this.GetTerritory(territoryIndex);
			if (territory != null)
			{
				territory.ContinentIndex = (byte)continentIndex;
				territory.IsOcean = isOcean;
			}
		}

		public void Unload()
		{
			this.territories.Clear();
		}
	}
}
