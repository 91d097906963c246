/*
 * End-turn override that marks ending the turn as pending because of battles. It is not ignorable
 * and not interactable, and it uses the PendingBattles priority. It re-evaluates when the battle
 * report controller or the game snapshot changes. Registration is never needed while the local
 * empire can end its turn. Otherwise the first battle in an active state decides, based on the
 * local empire's role in it.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using EPresentationBattleRefusalState = Cyrotor.Mercury.Interop.BattleGroupRoleType;

namespace Cyrotor.Mercury.UI;

[Serializable]
public class PendingBattlesEndTurnOverride : EndTurnOverrideBase
{
	public override void Load()
	{
		base.Load();
		base.Ignorable = false;
		base.Interactable = false;
		base.Priority = EndTurnWindow.OverridePriorities.PendingBattles;
		base.Tooltip = "%EndTurnWindowDescriptionBattlePending";
	}

	public void OnPresentationBattleRepostControllerChanged(EndTurnWindow endTurnWindow)
	{
		Refresh(endTurnWindow);
	}

	public void OnGameSnapshotChanged(EndTurnWindow endTurnWindow)
	{
		Refresh(endTurnWindow);
	}

	protected override bool ShouldRegister()
	{
		if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn)
		{
			return false;
		}
		int i = 0;
		for (int count = Presentation.Presentation.PresentationBattleReportController.Battles.Count; i < count; i++)
		{
			PresentationBattle presentationBattle = Presentation.Presentation.PresentationBattleReportController.Battles[i];
			// Battle states mapped to true are inactive and skipped; a state not listed throws
			// ArgumentOutOfRangeException.
			if (presentationBattle.CurrentBattleState switch
			{
				PresentationBattleStatus.Invalid => true, 
				PresentationBattleStatus.Sieging => true, 
				PresentationBattleStatus.Finished => true, 
				PresentationBattleStatus.Destroyed => true, 
				PresentationBattleStatus.WaitForTurnBegin => true, 
				PresentationBattleStatus.Started => false, 
				PresentationBattleStatus.WaitingConfirmation => false, 
				PresentationBattleStatus.DeployingParticipants => false, 
				PresentationBattleStatus.Deployment => false, 
				PresentationBattleStatus.DeploymentAcknowledge => false, 
				PresentationBattleStatus.ContenderRound => false, 
				PresentationBattleStatus.ResultAcknowledge => false, 
				_ => throw new ArgumentOutOfRangeException(), 
			})
			{
				continue;
			}
			EPresentationBattleRefusalState roleFor = presentationBattle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			// Only the first active battle is checked: the override registers when the local
			// empire's role in it is Invalid, and otherwise does not.
			return roleFor == EPresentationBattleRefusalState.Invalid;
		}
		return false;
	}

	protected override bool IsRegistrationDirty()
	{
		return true;
	}
}
