// Stand-in for the game's terrain renderer IWorldMapTerritoryProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerritoryProvider
	{
	}
}
