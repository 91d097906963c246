/*
 * Drives the header strip of the squadron screen from a squadron cursor snapshot. The first line
 * holds the name, a position-in-list label, the rename button and the previous, next and close
 * buttons; the second line holds state, stats and statuses. PostLoad/PreUnload and Load/Unload
 * attach and detach event handlers in matching pairs. Bind wires child widgets and the shared
 * tooltip target before any Refresh. Unbind releases them. Refresh rewrites every element from the
 * snapshot each time it is called. The rename component's text field and the index label share
 * space, so visibility changes from renaming feed back into the index label.
 */
using UnityEngine;

using Cyrotor.Mercury.Interop;
using static Cyrotor.Mercury.Presentation.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	public class SquadronScreen_HeaderPanel : UIComponent
	{
		#region Serialized Unity Inspector Fields

		[Header("First Line")]
		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel squadronNameLabel;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel squadronIndexLabel;
		
		[SerializeField]
		private SquadronActionItem_Button squadronRenameButton;

		[SerializeField]
		private RenameEntityComponent renameEntityComponent;

		[SerializeField]
		private UIButton previousSquadronButton;

		[SerializeField]
		private UIButton nextSquadronButton;

		[SerializeField]
		private UIButton closeButton;

		[Header("Second Line")]
		[SerializeField]
		private UITable1D secondLineLayout;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel squadronStateLabel;

		[SerializeField]
		private UITooltip squadronStateTooltip;

		[SerializeField]
		private MilitarySingleStatItem squadronStrengthStatItem;

		[SerializeField]
		private MilitarySingleStatItem squadronMovementSpeedStatItem;

		[SerializeField]
		private MilitarySingleStatItem squadronUpkeepStatItem;

		[SerializeField]
		private EntityStatusPanel entityStatusPanel;

		[SerializeField]
		private float rightStatusMargin = 40;

		[SerializeField]
		private UIButton centerCameraAtCurrentSquadronButton;

		#endregion

		/// <summary>
		/// Passed to the rename button's Bind as its hiding flags; other panels can use a different
		/// set for their buttons.
		/// </summary>
		private static readonly SquadronActionFailureFlags RenameSquadronHidingFailureFlags = SquadronActionFailureFlags.IsControlledByHuman | SquadronActionFailureFlags.IsOutOfOperationalEffect;

		/// <summary>
		/// Reused holder that the state tooltip is bound to in Bind. RefreshSquadronState
		/// overwrites its title and description in place, so the tooltip follows them without being
		/// rebound. Unbind clears it.
		/// </summary>
		private TitleAndDescription squadronStateTooltipTarget = new TitleAndDescription();
		
		#region API

		/// <summary>
		/// Subscribes to the rename field's visibility event. PreUnload must run later to remove
		/// that subscription and unload the same children.
		/// </summary>
		public void PostLoad(IMilitaryForceScreen militaryForceScreen)
		{
			this.renameEntityComponent.PostLoad(RenameEntityComponent.StandardTextValidation);
			this.renameEntityComponent.RenameTextFieldVisibilityChanged += (this.RenameTextFieldVisibilityChanged);
			this.entityStatusPanel.PostLoad();
		}

		public void PreUnload()
		{
			this.renameEntityComponent.RenameTextFieldVisibilityChanged -= (this.RenameTextFieldVisibilityChanged);
			this.renameEntityComponent.PreUnload();
			this.entityStatusPanel.PreUnload();
		}

		/// <summary>
		/// Returns true only when the event is an exit event and the rename component reports
		/// catching it. Because of the short-circuit, non-exit events never reach the component and
		/// always return false.
		/// </summary>
		public bool CatchNextInputEvent(ref InputEvent inputEvent)
		{
			return inputEvent.IsExitEvent() && this.renameEntityComponent.CatchNextExitEventIFN();
		}

		/// <summary>
		/// Must run before Refresh, since Refresh relies on the stat items, rename button and
		/// tooltip being bound. The rename button gets the Rename action with the hiding flags
		/// above. Each stat item maps a military stat to the matching army stat.
		/// </summary>
		public void Bind(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			this.squadronRenameButton.Bind(SquadronActionType.Rename, ActionItemTooltipAutoFill.All, default, RenameSquadronHidingFailureFlags);
			this.squadronStateTooltip.Bind(TooltipUtils.TitleAndDescription, this.squadronStateTooltipTarget);
			this.squadronStrengthStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.Strength, UIArmySingleStats.Strength);
			this.squadronMovementSpeedStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.MovementSpeed, UIArmySingleStats.MovementSpeed);
			this.squadronUpkeepStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.Upkeep, UIArmySingleStats.Upkeep);

			this.renameEntityComponent.Bind(Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID, this.squadronRenameButton.Button, this.squadronNameLabel);
			this.entityStatusPanel.Bind(squadronCursorSnapshotData.EntityGUID);
		}

		/// <summary>
		/// Undoes Bind. The tooltip target is cleared before the tooltip is unbound, so no stale
		/// state text is left in it.
		/// </summary>
		public void Unbind()
		{
			this.squadronRenameButton.Unbind();
			this.squadronStrengthStatItem.Unbind();
			this.squadronMovementSpeedStatItem.Unbind();
			this.squadronUpkeepStatItem.Unbind();
			this.squadronStateTooltipTarget.Clear();
			this.squadronStateTooltip.Unbind(true);

			this.renameEntityComponent.Unbind();
			this.entityStatusPanel.Unbind();
		}

		/// <summary>
		/// The rename entry is read by reference from SquadronActions at the index given by the
		/// Rename enum value. That array must therefore hold at least that many entries.
		/// </summary>
		public void Refresh(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			this.squadronNameLabel.Text = squadronCursorSnapshotData.EntityName.ToString();
			this.RefreshIndex(squadronCursorSnapshotData);
			this.RefreshRenameButton(ref squadronCursorSnapshotData.SquadronActions[(int)SquadronActionType.Rename]);
			this.RefreshSquadronState(squadronCursorSnapshotData);
			this.RefreshSquadronStats(squadronCursorSnapshotData);
			this.RefreshSquadronStatuses(squadronCursorSnapshotData);
		}

		#endregion

		#region Loading

		/// <summary>
		/// Child buttons are loaded before base.Load, and click handlers are attached only after
		/// both. Unload detaches the same five handlers before base.Unload, so each subscription
		/// has a matching removal.
		/// </summary>
		protected override void Load()
		{
			this.previousSquadronButton.LoadIfNecessary();
			this.nextSquadronButton.LoadIfNecessary();
			this.squadronRenameButton.LoadIfNecessary();
			this.centerCameraAtCurrentSquadronButton.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();

			base.Load();
			this.previousSquadronButton.LeftClick += this.PreviousSquadronButton_LeftClick;
			this.nextSquadronButton.LeftClick += this.NextSquadronButton_LeftClick;
			this.squadronRenameButton.LeftClick += this.SquadronRenameButton_LeftClick;
			this.centerCameraAtCurrentSquadronButton.LeftClick += this.CenterCameraAtCurrentSquadronButton_LeftClick;
			this.closeButton.LeftClick += this.CloseButton_LeftClick;
		}
		
		protected override void Unload()
		{
			this.previousSquadronButton.LeftClick -= this.PreviousSquadronButton_LeftClick;
			this.nextSquadronButton.LeftClick -= this.NextSquadronButton_LeftClick;
			this.squadronRenameButton.LeftClick -= this.SquadronRenameButton_LeftClick;
			this.centerCameraAtCurrentSquadronButton.LeftClick -= this.CenterCameraAtCurrentSquadronButton_LeftClick;
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;
			base.Unload();
		}

		#endregion

		#region Refresh Internals

		/// <summary>
		/// Previous and next buttons appear only when the empire has more than one sorted squadron
		/// and this squadron is found in the list (index &gt;= 0). With a single squadron, or an
		/// unknown one, both are hidden. The index label also hides while a rename is in progress.
		/// </summary>
		private void RefreshIndex(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			ref LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;

			int squadronIndex = localEmpireInfo.GetSquadronIndex(squadronCursorSnapshotData.EntityGUID);
			bool isVisible = localEmpireInfo.SortedSquadronGUIDsLength > 1 && squadronIndex >= 0;
			
			this.previousSquadronButton.UITransform.VisibleSelf = isVisible;
			this.nextSquadronButton.UITransform.VisibleSelf = isVisible;

			bool isIndexLabelVisible = isVisible && this.renameEntityComponent.IsRenamingInProgress == false;
			this.squadronIndexLabel.UITransform.VisibleSelf = isIndexLabelVisible;

			if (!isIndexLabelVisible)
				return;

			// Displayed position is one-based: index 2 of 5 squadrons passes 3 and 5 to
			// FormatRatio.
			this.squadronIndexLabel.Text = Utils.FormatUtils.FormatRatio(squadronIndex + 1, localEmpireInfo.SortedSquadronGUIDsLength);

			var previousTransform = this.squadronNameLabel.UITransform;
			// Places the index label from the name label's current layout. The margin is X plus
			// Width times the pivot percent. For example, X 100, Width 200 and pivot 0.5 give a
			// margin of 200.
			this.squadronIndexLabel.UITransform.LeftAnchor = this.squadronIndexLabel.UITransform.LeftAnchor.SetMargin(previousTransform.X + previousTransform.Width * previousTransform.PivotXAnchor.Percent);
        }

		/// <summary>
		/// Visibility is recomputed from the failure flags only when no rename is in progress.
		/// While renaming, the button keeps its current visible state. A hidden button skips the
		/// interactivity and failure updates.
		/// </summary>
		private void RefreshRenameButton(ref SquadronActionInfo renameActionInfo)
		{
			if (this.renameEntityComponent.IsRenamingInProgress == false)
				this.squadronRenameButton.UpdateVisibility(renameActionInfo.FailureFlags);

			if (this.squadronRenameButton.UITransform.VisibleSelf == false)
				return;

			this.squadronRenameButton.SetInteractive(renameActionInfo.IsValid);
			this.squadronRenameButton.SetFailures(renameActionInfo.FailureFlags);
		}

		/// <summary>
		/// If no UI mapper exists for the state, the label shows error text and the tooltip title
		/// and description name the missing state value.
		/// </summary>
		private void RefreshSquadronState(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			UISquadronStates uiSquadronState = Utils.GameUtils.MilitaryForce.GetUISquadronState(squadronCursorSnapshotData);
			var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(uiSquadronState);

			this.squadronStateLabel.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UiMapper");

			this.squadronStateTooltipTarget.Title = uiMapper?.Title ?? $"Missing UIMapper for UISquadronState: '{uiSquadronState}'";
			this.squadronStateTooltipTarget.Description = uiMapper?.Description ?? $"Missing UiMapper for UISquadronState: '{uiSquadronState}'";
		}

		/// <summary>
		/// Strength and movement always refresh. Upkeep refreshes only when the empire should show
		/// money upkeep; otherwise it is hidden and its value is left untouched.
		/// </summary>
		private void RefreshSquadronStats(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			this.squadronStrengthStatItem.Refresh(squadronCursorSnapshotData.EntityGUID, SimulationEntityGUID.Zero, squadronCursorSnapshotData.CombatStrength);
			this.squadronMovementSpeedStatItem.Refresh(squadronCursorSnapshotData.EntityGUID, SimulationEntityGUID.Zero, squadronCursorSnapshotData.MovementRatio);
			this.squadronUpkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(squadronCursorSnapshotData.EmpireIndex);
			if (this.squadronUpkeepStatItem.UITransform.VisibleSelf)
			{
				this.squadronUpkeepStatItem.Refresh(squadronCursorSnapshotData.EntityGUID, SimulationEntityGUID.Zero, squadronCursorSnapshotData.Upkeep);
			}
		}

		/// <summary>
		/// The panel is refreshed with the second-line layout and right margin only when it should
		/// be shown. Its visibility is updated in both cases, so it hides when there is nothing to
		/// show.
		/// </summary>
		private void RefreshSquadronStatuses(SquadronCursorSnapshot.Data squadronCursorSnapshotData)
		{
			var shouldBeShow = this.entityStatusPanel.ShouldBeShown(ref squadronCursorSnapshotData.StatusSummary);
			if (shouldBeShow)
				this.entityStatusPanel.Refresh(ref squadronCursorSnapshotData.StatusSummary, this.secondLineLayout, this.rightStatusMargin);
			this.entityStatusPanel.UpdateVisibility(shouldBeShow, false);
		}

		#endregion

		#region Events Listening

		/// <summary>
		/// Opening the rename text field raises the visibility event handled below, which hides the
		/// index label.
		/// </summary>
		private void SquadronRenameButton_LeftClick()
		{
			this.renameEntityComponent.UpdateTextFieldVisibilityAndFocus(true);
		}

		/// <summary>
		/// A step of +1 here and -1 for the previous button select the adjacent squadron.
		/// </summary>
		private void NextSquadronButton_LeftClick(IUIButton button)
		{
			SquadronScreen.PickNextSquadron(1);
		}

		private void PreviousSquadronButton_LeftClick(IUIButton button)
		{
			SquadronScreen.PickNextSquadron(-1);
		}

		/// <summary>
		/// The tile index is read from the snapshot at click time, not from the data passed to the
		/// last Refresh.
		/// </summary>
		private void CenterCameraAtCurrentSquadronButton_LeftClick(IUIButton button)
		{
			var squadronCursorSnapshotData = Snapshots.SquadronCursorSnapshot.PresentationData;
			PresentationCameraController.CenterCameraAt(squadronCursorSnapshotData.TileIndex);
		}

		private void CloseButton_LeftClick(IUIButton button)
		{
			PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// Matches the RefreshIndex rule: the previous button's visibility equals the "more than
		/// one squadron and found" test. So the label returns when the field closes only if that
		/// test still holds.
		/// </summary>
		private void RenameTextFieldVisibilityChanged(bool visibility)
		{
			this.squadronIndexLabel.UITransform.VisibleSelf = !visibility && this.previousSquadronButton.UITransform.VisibleSelf;
		}

		#endregion
	}
}
