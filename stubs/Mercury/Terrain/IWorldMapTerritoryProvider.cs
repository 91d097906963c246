// Stand-in for the terrain renderer's contract of a provider of territories.
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerritoryProvider
	{
		int GetTerritoryIndex(OffsetCoords offsetCoords);

		int GetTerritoryCount();

		Territory GetTerritory(int territoryIndex);
	}
}
