// Stand-in for the game's data TerritoryOwnershipStatus.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TerritoryOwnershipStatus
	{
		None = 0,
		Free = 1,
		Owned = 2,
		Enemy = 3,
		Ally = 4,
		Neutral = 5,
		EnemyTerritory = 6,
	}
}
