// Stand-in for the game's data BattleVictoryType.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum BattleVictoryType
	{
		None = 0,
	}
}
