// Stand-in for the game's terrain renderer TerritoryDataProvider.
namespace Cyrotor.Mercury.Terrain
{
	public class TerritoryDataProvider
	{
	}
}
