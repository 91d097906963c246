// Stand-in for the game's terrain renderer IWorldMapTerritoryProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerritoryProvider
	{
		Territory GetTerritory(int territoryIndex);
		int GetTerritoryCount();
		int GetTerritoryIndex(OffsetCoords offsetCoords);
	}
}
