namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The battle actions that the UI offers, as buttons, shortcuts and failure checks name them.
	/// </summary>
	public enum UIBattleActionsType
	{
		None,
		AbandonCity,
		AbandonSiege,
		AttackUnit,
		InstantResolveBattle,
		Auto,
		ConfirmBattle,
		ContinueSiege,
		EndureSiege,
		EndPreBattlePhase,
		EndTurn,
		DisplayAttackSiege,
		LaunchSortie,
		MoveTo,
		RetreatFromBattle,
		SelectUnit,
		SkipOneRound,
		LocateCapturePoint,
		AutomaticReinforcementSelection,
		AutomaticReinforcementDeployment,
		DeployReinforcementUnit,
		Fortify,
		ConfirmDeployment,
		LaunchSiegeAttack,
		LaunchSiegeSortie,
		SelectNextIdleUnit,
		End,
		Siege_AbandonSiege,
		Siege_AbandonCity,
		Siege_PlayerTurn_ByPassTurn,
		Siege_PlayerTurn_Assault,
		Defend_PlayerTurn_ByPassTurn,
		Defend_PlayerTurn_Assault,

		// The battle screen's buttons name these actions; the failure checks and the tutorial tags read them under
		// their other names.
		EndDeployment = EndPreBattlePhase,
		EndRound = EndTurn,
		End_Round = EndTurn,
		Confirm = ConfirmBattle,
		Retreat = RetreatFromBattle,
		InstantResolve = InstantResolveBattle,
		DeployUnit = DeployReinforcementUnit,
		SelectDeployedUnit = AutomaticReinforcementSelection,
		AutoDeploy = AutomaticReinforcementDeployment,
		UnitMoveTo = MoveTo,
		MoveToInBattle = MoveTo,
		UnitSkipOneRound = SkipOneRound,
		AutomaticBattle = Auto,
		ForceAIControl = Auto
	}
}
