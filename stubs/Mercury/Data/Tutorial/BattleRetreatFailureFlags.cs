// Stand-in for the game's data BattleRetreatFailureFlags.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum BattleRetreatFailureFlags
	{
		None = 0,
		CurrentBattleStateIsNotDeploymentPhase = 1 << 0,
		CurrentBattleStateIsNotContenderRoundPhase = 1 << 1,
		CurrentBattleStateIsNotConfirmationPhase = 1 << 2,
	}
}
