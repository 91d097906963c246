// Stand-in for the game's data BattleVictoryType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum BattleVictoryType
	{
		None = 0,
	}
}
