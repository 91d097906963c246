// Stand-in for the game's data TerritoryDatabase.
namespace Cyrotor.Mercury.Data.World
{
	public class TerritoryDatabase
	{
	}
}
