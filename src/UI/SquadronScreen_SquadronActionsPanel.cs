/*
 * Shows the fly, air-strike, missile-strike and nuclear-strike buttons for the squadron under the
 * squadron cursor. PostLoad binds each button to its action type with shared hiding flags and
 * subscribes clicks; PreUnload unbinds and unsubscribes them. Refresh reads the current cursor
 * snapshot and, for each button, updates visibility and then feedback, interactivity and failures.
 * Each click acts like a toggle. If the cursor is already that action's cursor it steps back;
 * otherwise it switches from a squadron cursor into the action's cursor. Clicks do nothing when
 * the current cursor is not a BaseSquadronCursor.
 */
using UnityEngine;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Windows;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	public class SquadronScreen_SquadronActionsPanel : UIPanel
	{
		#region Serialized Unity Inspector Fields
		[SerializeField]
		private SquadronActionItem_Button flyButton;

		[SerializeField]
		private SquadronActionItem_Button airStrikeWithAllUnitsButton;

		[SerializeField]
		private SquadronActionItem_Button missileStrikeWithFirstUnitButton;

		[SerializeField]
		private SquadronActionItem_Button nuclearStrikeWithFirstUnitButton;
		#endregion

		/// <summary>
		/// All four buttons use this same hiding flag set.
		/// </summary>
		private static readonly SquadronActionFailureFlags DefaultHidingFailureFlags = SquadronActionFailureFlags.IsOutOfOperationalEffect | SquadronActionFailureFlags.IsControlledByAi;

		#region API

		public void PostLoad(IMilitaryForceScreen squadronScreen)
		{
			this.flyButton.Bind(SquadronActionType.Fly, ActionItemTooltipAutoFill.All, default, DefaultHidingFailureFlags);
			this.nuclearStrikeWithFirstUnitButton.Bind(SquadronActionType.NuclearStrike, ActionItemTooltipAutoFill.All, default, DefaultHidingFailureFlags);
			this.missileStrikeWithFirstUnitButton.Bind(SquadronActionType.MissileStrike, ActionItemTooltipAutoFill.All, default, DefaultHidingFailureFlags);
			this.airStrikeWithAllUnitsButton.Bind(SquadronActionType.AirStrike, ActionItemTooltipAutoFill.All, default, DefaultHidingFailureFlags);
			this.flyButton.LeftClick += this.FlyButton_LeftClick;
			this.nuclearStrikeWithFirstUnitButton.LeftClick += this.NuclearStrikeWithFirstUnitButton_LeftClick;
			this.missileStrikeWithFirstUnitButton.LeftClick += this.MissileStrikeWithFirstUnitButton_LeftClick;
			this.airStrikeWithAllUnitsButton.LeftClick += this.AirStrikeWithAllUnitsButton_LeftClick;
		}

		public void PreUnload()
		{
			this.flyButton.Unbind();
			this.nuclearStrikeWithFirstUnitButton.Unbind();
			this.missileStrikeWithFirstUnitButton.Unbind();
			this.airStrikeWithAllUnitsButton.Unbind();
			this.flyButton.LeftClick -= this.FlyButton_LeftClick;
			this.nuclearStrikeWithFirstUnitButton.LeftClick -= this.NuclearStrikeWithFirstUnitButton_LeftClick;
			this.missileStrikeWithFirstUnitButton.LeftClick -= this.MissileStrikeWithFirstUnitButton_LeftClick;
			this.airStrikeWithAllUnitsButton.LeftClick -= this.AirStrikeWithAllUnitsButton_LeftClick;
		}

		#endregion

		#region Refresh
		protected override void Refresh()
		{
			base.Refresh();
			var squadronCursorSnapshotData = Snapshots.SquadronCursorSnapshot.PresentationData;

			this.RefreshSquadronActionButton(squadronCursorSnapshotData, this.flyButton, SquadronActionType.Fly);
			this.RefreshSquadronActionButton(squadronCursorSnapshotData, this.airStrikeWithAllUnitsButton, SquadronActionType.AirStrike);
			this.RefreshSquadronActionButton(squadronCursorSnapshotData, this.missileStrikeWithFirstUnitButton, SquadronActionType.MissileStrike);
			this.RefreshSquadronActionButton(squadronCursorSnapshotData, this.nuclearStrikeWithFirstUnitButton, SquadronActionType.NuclearStrike);
		}

		/// <summary>
		/// UpdateVisibility returns whether the button is visible. A hidden button skips the
		/// remaining updates. The activation-feedback appendix may be absent, in which case the
		/// null-conditional call does nothing.
		/// </summary>
		private void RefreshSquadronActionButton(SquadronCursorSnapshot.Data squadronData, SquadronActionItem_Button squadronActionButton, SquadronActionType squadronActionType)
		{
			ref SquadronActionInfo squadronActionInfo = ref squadronData.GetActionInfo(squadronActionType);

			if (squadronActionButton.UpdateVisibility(squadronActionInfo.FailureFlags) == false)
				return;

			bool showActionFeedback = ShowActionFeedback(squadronActionType);
			squadronActionButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(showActionFeedback);
			squadronActionButton.SetInteractive(squadronActionInfo.IsValid);
			squadronActionButton.SetFailures(squadronActionInfo.FailureFlags);
		}

		/// <summary>
		/// Fly feedback is on whenever the fly cursor is active. The strike cursors turn feedback
		/// on only while their SelectedUnitCount is zero or less. Any other action type is logged
		/// as an error and returns false, so only the four bound types belong here.
		/// </summary>
		private bool ShowActionFeedback(SquadronActionType squadronActionType)
		{
			switch (squadronActionType)
			{
				case SquadronActionType.Fly:
					return PresentationCursorController.CurrentCursor is SquadronFlyCursor;
				case SquadronActionType.NuclearStrike:
					return PresentationCursorController.CurrentCursor is SquadronNuclearStrikeCursor nuclearCursor && nuclearCursor.SelectedUnitCount <= 0;
				case SquadronActionType.AirStrike:
					return PresentationCursorController.CurrentCursor is SquadronAirStrikeCursor airStrikeCursor && airStrikeCursor.SelectedUnitCount <= 0;
				case SquadronActionType.MissileStrike:
					return PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor squadronStrikeCursor && squadronStrikeCursor.SelectedUnitCount <= 0;
				case SquadronActionType.Rename:
				case SquadronActionType.Disband:
				case SquadronActionType.CenterCamera:
				case SquadronActionType.Kick:
				case SquadronActionType.Promote:
				case SquadronActionType.SupplyTransfer:
				case SquadronActionType.Upgrade:
					Diagnostics.LogError($"{nameof(SquadronActionType)} value: '{squadronActionType}' has no associated control here, this should not be called!");
					return false;
				default:
					Diagnostics.LogError($"Unhandled {nameof(SquadronActionType)} value: '{squadronActionType}'. Please handle it!");
					return false;
			}
		}
		#endregion

		#region Events Listening

		/// <summary>
		/// Buffer of 16 slots plus count, kept across fly clicks. It is filled by FillSelectedUnits
		/// and handed to the fly cursor.
		/// </summary>
		private SimulationEntityGUID[] workingSelectedUnits = new SimulationEntityGUID[16];
		private int workingSelectedUnitCount;

		/// <summary>
		/// The Back branch runs only when the current cursor passes both type tests. Otherwise the
		/// squadron cursor's selected units are copied into the working buffer and passed with
		/// their count to the new fly cursor.
		/// </summary>
		private void FlyButton_LeftClick()
		{
			if ((PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor) == false)
				return;

			if (PresentationCursorController.CurrentCursor is SquadronFlyCursor squadronFlyCursor)
			{
				squadronFlyCursor.Back();
				return;
			}

			squadronCursor.FillSelectedUnits(ref this.workingSelectedUnits, out this.workingSelectedUnitCount);
			PresentationCursorController.ChangeToSquadronFlyCursor(squadronCursor.EntityGUID, this.workingSelectedUnits, this.workingSelectedUnitCount);
			UserInstructionWindow.ShowForCursor("%UserInstructionFlyToTitle");
		}

		/// <summary>
		/// Bulk-unselects all units on the squadron cursor before switching, and passes a zero GUID
		/// as the second argument to the nuclear strike cursor.
		/// </summary>
		private void NuclearStrikeWithFirstUnitButton_LeftClick()
		{
			if ((PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor) == false)
				return;
			
			if (PresentationCursorController.CurrentCursor is SquadronNuclearStrikeCursor nuclearStrikeCursor)
			{
				nuclearStrikeCursor.Back();
				return;
			}

			squadronCursor.UnselectAll(SquadronCursorSnapshot.ActivationFlags.BulkSelect, true);
			PresentationCursorController.ChangeToSquadronNuclearStrikeCursor(squadronCursor.EntityGUID, SimulationEntityGUID.Zero);
		}

		private void MissileStrikeWithFirstUnitButton_LeftClick()
		{
			if ((PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor) == false)
				return;

			if (PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor missileStrikeCursor)
			{
				missileStrikeCursor.Back();
				return;
			}

			// Passes no unit array and a count of 0, unlike fly, which forwards the current
			// selection.
			PresentationCursorController.ChangeToSquadronMissileStrikeCursor(squadronCursor.EntityGUID, null, 0);
		}

		private void AirStrikeWithAllUnitsButton_LeftClick()
		{
			if ((PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor) == false)
				return;

			if (PresentationCursorController.CurrentCursor is SquadronAirStrikeCursor airStrikeCursor)
			{
				airStrikeCursor.Back();
				return;
			}

			// Also passes a null array with count 0, then shows the air-strike instruction window
			// for the new cursor.
			PresentationCursorController.ChangeToSquadronAirStrikeCursor(squadronCursor.EntityGUID, null, 0);
			UserInstructionWindow.ShowForCursor("%UserInstructionAirStrikeTitle");
		}

		#endregion
	}
}
