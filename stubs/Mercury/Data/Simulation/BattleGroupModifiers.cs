// Stand-in for the game's data BattleGroupModifiers.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum BattleGroupModifiers
	{
		None = 0,
		DefendsDistricts = 1 << 8,
		AlliedHistoryBattleCenter = 1 << 9,
	}
}
