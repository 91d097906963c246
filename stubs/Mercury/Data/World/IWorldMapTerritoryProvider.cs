// Stand-in for the game's data IWorldMapTerritoryProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapTerritoryProvider
	{
	}
}
