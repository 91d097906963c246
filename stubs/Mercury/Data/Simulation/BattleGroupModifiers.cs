// Stand-in for the game's data BattleGroupModifiers.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class BattleGroupModifiers
	{
		public static object AlliedHistoryBattleCenter;
		public static Cyrotor.Mercury.Data.Simulation.BattleGroupModifiers DefendsDistricts;
	}
}
