using System;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Reasons why a battle action of the UI cannot be done now, one bit each; None means the action is available.
	/// </summary>
	[Flags]
	public enum UIBattleActionsFailureFlags : ulong
	{
		None = 0,
		HasNotEnoughResource = 1UL << 0,
		OutsideOfBattleEnd = 1UL << 1,
		NotTheLocalEmpire = 1UL << 2,
		NotOwnedUnit = 1UL << 3,
		NotAvailable = 1UL << 4,
		NotABattleContender = 1UL << 5,
		IncorrectBattleState = 1UL << 6,
		WrongContender = 1UL << 7,
		BattleAlreadyConfirmed = 1UL << 8,
		WaitingForPlacement = 1UL << 9,
		ContenderDoesNotNeedDeployment = 1UL << 10,
		ContenderNotControlledByPlayer = 1UL << 11,
		NoUnitAvailable = 1UL << 12,
		NoIdleUnit = 1UL << 13,
		UnitTurnFinished = 1UL << 14,
		CannotAttack = 1UL << 15,
		CannotMove = 1UL << 16,
		DeploymentLocationNotEmpty = 1UL << 17,
		WrongLocalPlayer = 1UL << 18,
		LockCounter = 1UL << 19,
		InCombat = 1UL << 20,
		OtherEmpireTurn = 1UL << 21,
		NoFailure = 1UL << 22,
		CurrentBattleStateIsNotConfirmation = 1UL << 23
	}
}
