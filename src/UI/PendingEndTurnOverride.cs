/*
 * End-turn override at Pending priority. It registers when the local empire is ready, or when it
 * is not ready and cannot end its turn. It stays away only when the empire is not ready but can
 * end its turn.
 */
using System;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI;

[Serializable]
public class PendingEndTurnOverride : EndTurnOverrideBase
{
	public override void Load()
	{
		base.Load();
		base.Ignorable = false;
		base.Interactable = false;
		base.Priority = EndTurnWindow.OverridePriorities.Pending;
		base.Tooltip = "%EndTurnWindowDescriptionPending";
	}

	public void OnGameSnapshotChanged(EndTurnWindow endTurnWindow)
	{
		Refresh(endTurnWindow);
	}

	protected override bool ShouldRegister()
	{
		if (!Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.IsReady)
		{
			return !Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn;
		}
		return true;
	}

	protected override bool IsRegistrationDirty()
	{
		return true;
	}
}
