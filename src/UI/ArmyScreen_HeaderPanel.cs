/*
 * Drives the header strip of the army screen: the army name and its place among the empire's
 * sorted armies, rename, previous/next and camera buttons, the army state, the strength and upkeep
 * stats, a minor-empire badge and the status panel. Load and Unload attach and detach the button
 * handlers, and PostLoad and PreUnload do the same for the rename component and the status panel.
 * Bind wires tooltips and stat items once per army. Refresh then rewrites every element from an
 * ArmyCursorSnapshot.Data, and Unbind releases all of it. An active rename changes what Refresh
 * and the rename visibility callback show, mainly the index label and the rename button's
 * visibility.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;

using UITransform = Cyrotor.UI.UITransform;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Serialized fields are assigned in the Unity inspector. The two static shortcut methods reach
	/// this panel through the ArmyScreen window.
	/// </summary>
	public class ArmyScreen_HeaderPanel : UIComponent
	{
		/// <summary>
		/// Exposed so the static shortcut handlers can play this button's click audio when the
		/// keyboard triggers navigation.
		/// </summary>
		public UIButton PreviousArmyButton
		{
			get
			{
				return this.previousArmyButton;
			}
		}
		public UIButton NextArmyButton
		{
			get
			{
				return this.nextArmyButton;
			}
		}

		/// <summary>
		/// The visibility subscription made here must be removed in PreUnload; otherwise the rename
		/// component keeps a handler on an unloaded panel.
		/// </summary>
		public void PostLoad(IMilitaryForceScreen armyScreen)
		{
			this.renameEntityComponent.PostLoad(RenameEntityComponent.StandardTextValidation);
			this.renameEntityComponent.RenameTextFieldVisibilityChanged += this.RenameTextFieldVisibilityChanged;

			this.entityStatusPanel.PostLoad();
		}
		public void PreUnload()
		{
			this.renameEntityComponent.RenameTextFieldVisibilityChanged -= this.RenameTextFieldVisibilityChanged;
			this.renameEntityComponent.PreUnload();

			this.entityStatusPanel.PreUnload();
		}

		/// <summary>
		/// Only exit events are candidates, and &amp;&amp; skips the rename component for every
		/// other event; whether an exit is consumed is decided by CatchNextExitEventIFN.
		/// </summary>
		public bool CatchNextInputEvent(ref Cyrotor.UI.InputEvent inputEvent)
		{
			return inputEvent.IsExitEvent() && this.renameEntityComponent.CatchNextExitEventIFN();
		}

		/// <summary>
		/// The two tooltips are bound to the TitleAndDescription instances that RefreshArmyState
		/// and RefreshMinorEmpire later overwrite in place, so tooltip text follows each Refresh
		/// without rebinding.
		/// </summary>
		public void Bind(ArmyCursorSnapshot.Data armyData)
		{
			// The fourth argument passes the static flag set NotActionRelated | EmpireIsDead,
			// while the third is empty flags.
			this.armyRenameButton.Bind(ArmyActionType.Rename, ActionItemTooltipAutoFill.All, default(ArmyActionFailureFlags), RenameArmyHidingFailureFlags);

			// State
			this.armyStateTooltip.Bind(TooltipUtils.TitleAndDescription, this.armyStateTooltipTarget, null);

			this.minorEmpireFactionTypeTooltip.Bind(TooltipUtils.TitleAndDescription, this.minorFactionNameTooltipTarget, this.minorFactionNameTooltipTarget);

			this.armyStrengthStatItem.Bind(UIMilitarySingleStats.CombatStrength, UIArmySingleStats.CombatStrength);
			this.armyUpkeepStatItem.Bind(UIMilitarySingleStats.TotalUpkeep, UIArmySingleStats.TotalUpkeep);

			// The entity GUID comes from the cursor snapshot's presentation data, not from
			// armyData; the rename button and name label are shared with the component.
			this.renameEntityComponent.Bind(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, this.armyRenameButton.Button, this.armyNameLabel);

			this.entityStatusPanel.Bind(armyData.EntityGUID);
		}
		/// <summary>
		/// Each tooltip target is cleared before its tooltip is unbound, so no stale title or
		/// description survives into the next Bind.
		/// </summary>
		public void Unbind()
		{
			this.armyRenameButton.Unbind();
			this.armyStrengthStatItem.Unbind();
			this.armyUpkeepStatItem.Unbind();

			this.minorFactionNameTooltipTarget.Clear();
			this.minorEmpireFactionTypeTooltip.Unbind(true);

			this.armyStateTooltipTarget.Clear();
			this.armyStateTooltip.Unbind(true);

			this.renameEntityComponent.Unbind();

			this.entityStatusPanel.Unbind();
		}
		/// <summary>
		/// The name is written before the index label is positioned, because that position is read
		/// from the name label's transform.
		/// </summary>
		public void Refresh(ArmyCursorSnapshot.Data armyData)
		{
			// Name and index
			this.armyNameLabel.Text = armyData.EntityName.ToString();

			// The Rename entry is picked by casting ArmyActionType.Rename to an int index and is
			// passed by ref, so the struct is not copied.
			this.RefreshRenameButton(ref armyData.ArmyActions[(int) ArmyActionType.Rename]);
			this.RefreshPreviousNextButtonsAndArmyIndex(armyData);

			// State
			this.RefreshArmyState(armyData);

			// Stats
			this.RefreshArmyStats(armyData);

			// Minor empire
			this.RefreshMinorEmpire(armyData);

			// Statuses
			this.RefreshStatuses(armyData);
		}

		/// <summary>
		/// Child buttons are loaded before base.Load, and handlers are attached only after it.
		/// </summary>
		protected override void Load()
		{
			this.previousArmyButton.LoadIfNecessary();
			this.nextArmyButton.LoadIfNecessary();

			this.armyRenameButton.LoadIfNecessary();

			this.centerCameraAtCurrentArmyButton.LoadIfNecessary();

			this.closeButton.LoadIfNecessary();

			base.Load();

			this.previousArmyButton.LeftClick += this.PreviousArmyButton_LeftClick;
			this.nextArmyButton.LeftClick += this.NextArmyButton_LeftClick;

			this.armyRenameButton.LeftClick += this.ArmyRenameButton_LeftClick;

			this.centerCameraAtCurrentArmyButton.LeftClick += this.CenterCameraAtCurrentArmyButton_LeftClick;

			this.closeButton.LeftClick += this.CloseButton_LeftClick;
		}

		/// <summary>
		/// Handlers are detached before base.Unload, mirroring the subscriptions made in Load.
		/// </summary>
		protected override void Unload()
		{
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;

			this.centerCameraAtCurrentArmyButton.LeftClick -= this.CenterCameraAtCurrentArmyButton_LeftClick;

			this.previousArmyButton.LeftClick -= this.PreviousArmyButton_LeftClick;
			this.nextArmyButton.LeftClick -= this.NextArmyButton_LeftClick;

			this.armyRenameButton.LeftClick -= this.ArmyRenameButton_LeftClick;

			base.Unload();
		}

		[UnityEngine.HeaderAttribute("First Line")]
		[UnityEngine.SerializeField]
		private UILabel armyNameLabel = default(UILabel);
		[UnityEngine.SerializeField]
		private UILabel armyIndexLabel = default(UILabel);
		[UnityEngine.SerializeField]
		private ArmyActionItem_Button armyRenameButton = default(ArmyActionItem_Button);
		[UnityEngine.SerializeField]
		private RenameEntityComponent renameEntityComponent = default(RenameEntityComponent);

		[UnityEngine.SerializeField]
		private UIButton previousArmyButton = default(UIButton);
		[UnityEngine.SerializeField]
		private UIButton nextArmyButton = default(UIButton);

		[UnityEngine.SerializeField]
		private UILabel armyStateLabel = default(UILabel);
		[UnityEngine.SerializeField]
		private UITooltip armyStateTooltip = default(UITooltip);
		[UnityEngine.SerializeField]
		private UIButton closeButton = default(UIButton);

		[UnityEngine.HeaderAttribute("Second Line")]
		[UnityEngine.SerializeField]
		private UITable1D secondLineLayout = default(UITable1D);
		[UnityEngine.SerializeField]
		private MilitarySingleStatItem armyStrengthStatItem = default(MilitarySingleStatItem);
		[UnityEngine.SerializeField]
		private MilitarySingleStatItem armyUpkeepStatItem = default(MilitarySingleStatItem);
		[UnityEngine.SerializeField]
		private Cyrotor.UI.UITransform minorEmpireTransform = default(Cyrotor.UI.UITransform);
		[UnityEngine.SerializeField]
		private UIAbstractImage minorEmpireIcon = default(UIAbstractImage);
		[UnityEngine.SerializeField]
		private UITooltip minorEmpireFactionTypeTooltip = default(UITooltip);
		[UnityEngine.SerializeField]
		private EntityStatusPanel entityStatusPanel = default(EntityStatusPanel);
		[UnityEngine.SerializeField]
		private float rightStatusMargin = 40.0f;

		[UnityEngine.SerializeField]
		private UIButton centerCameraAtCurrentArmyButton = default(UIButton);

		/// <summary>
		/// Handed to the rename button in Bind as its last flag set, separate from the empty flags
		/// before it.
		/// </summary>
		private static readonly ArmyActionFailureFlags RenameArmyHidingFailureFlags = ArmyActionFailureFlags.NotActionRelated | ArmyActionFailureFlags.EmpireIsDead;

		/// <summary>
		/// Mutable tooltip payloads: created once, bound in Bind, rewritten by the refresh methods
		/// and cleared in Unbind.
		/// </summary>
		private TitleAndDescription armyStateTooltipTarget = new TitleAndDescription();
		private TitleAndDescription minorFactionNameTooltipTarget = new TitleAndDescription();

		/// <summary>
		/// While a rename is in progress, visibility is left untouched so the button stays as the
		/// text field expects. A hidden button skips the interactivity and failure updates.
		/// </summary>
		private void RefreshRenameButton(ref ArmyActionInfo renameActionInfo)
		{
			if(!this.renameEntityComponent.IsRenamingInProgress)
			{
				this.armyRenameButton.UpdateVisibility(renameActionInfo.ArmyAction, renameActionInfo.FailureFlags, ref renameActionInfo.ActionUnlockInfo);
			}

			if(!this.armyRenameButton.UITransform.VisibleSelf)
			{
				return;
			}

			this.armyRenameButton.SetInteractive(renameActionInfo.IsValid);
			this.armyRenameButton.SetFailures(ref renameActionInfo.FailureFlags);
		}

		/// <summary>
		/// GetArmyIndex's result counts as found only when it is 0 or more. For index 2 of 5
		/// armies, FormatRatio receives 3 and 5. The index label's left margin is the name label's
		/// pivot point: with X 10, Width 200 and pivot percent 0.5 the margin is 110.
		/// </summary>
		private void RefreshPreviousNextButtonsAndArmyIndex(ArmyCursorSnapshot.Data armyData)
		{
			ref LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;

			int armyIndex = localEmpireInfo.GetArmyIndex(armyData.EntityGUID);

			// Navigation is offered only with more than one army and only when this army is in the
			// sorted list.
			bool shouldBeVisible = localEmpireInfo.SortedArmyGUIDsLength > 1 && armyIndex >= 0;

			this.previousArmyButton.UITransform.VisibleSelf = shouldBeVisible;
			this.nextArmyButton.UITransform.VisibleSelf = shouldBeVisible;

			bool shouldBeVisibleArmyIndex = shouldBeVisible && !this.renameEntityComponent.IsRenamingInProgress;

			this.armyIndexLabel.UITransform.VisibleSelf = shouldBeVisibleArmyIndex;

			if(!shouldBeVisibleArmyIndex)
			{
				return;
			}

			this.armyIndexLabel.Text = Utils.FormatUtils.FormatRatio(armyIndex + 1, localEmpireInfo.SortedArmyGUIDsLength);

			UITransform armyNameLabelTransform = this.armyNameLabel.UITransform;

			this.armyIndexLabel.UITransform.LeftAnchor = this.armyIndexLabel.UITransform.LeftAnchor.SetMargin(armyNameLabelTransform.X + armyNameLabelTransform.Width * armyNameLabelTransform.PivotXAnchor.Percent);
		}

		/// <summary>
		/// A missing mapper shows error text on the label, while the tooltip gets a plain message
		/// that includes the state name.
		/// </summary>
		private void RefreshArmyState(ArmyCursorSnapshot.Data armyData)
		{
			UIArmyStates armyState = Utils.GameUtils.MilitaryForce.GetUIArmyState(armyData);

			UIMapper armyStateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(armyState);

			this.armyStateLabel.Text = armyStateMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UiMapper");

			this.armyStateTooltipTarget.Title = armyStateMapper?.Title ?? $"Missing UiMapper for UIArmyState: '{armyState}'";
			this.armyStateTooltipTarget.Description = armyStateMapper?.Description ?? $"Missing UiMapper for UIArmyState: '{armyState}'";
		}

		private void RefreshMinorEmpire(ArmyCursorSnapshot.Data armyData)
		{
			// A non-negative MercenaryIndex means the badge describes the lender empire from
			// MercenaryInfo, not the army's own empire.
			int empireIndex = armyData.MercenaryIndex >= 0 ? Snapshots.GameSnapshot.PresentationData.MercenaryInfo[armyData.MercenaryIndex].LenderEmpireIndex : armyData.EmpireIndex;

			bool shouldBeVisible = Utils.GameUtils.IsMinorEmpire(empireIndex);

			this.minorEmpireTransform.VisibleSelf = shouldBeVisible;

			if(!shouldBeVisible)
			{
				return;
			}

			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];

			FactionDefinition factionDefinition = Utils.GameUtils.GetFactionDefinition(empireIndex);

			// On this early return the badge stays visible with the icon and tooltip left from the
			// previous Refresh.
			if(factionDefinition == null)
			{
				Diagnostics.LogError($"Couldn't find any faction definition for: '{empireInfo.CurrentFactionDefinitionName}'");
				return;
			}

			// A missing faction mapper or image falls back to the plain white texture.
			this.minorEmpireIcon.Texture = Utils.DataUtils.GetUIMapper<FactionUIMapper>(empireInfo.CurrentFactionDefinitionName)?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.White;

			FactionTypes factionType = factionDefinition.FactionType;

			// A faction type of None is shown as Minor for the tooltip lookup.
			if(factionType == FactionTypes.None)
			{
				factionType = FactionTypes.Minor;
			}

			UIMapper factionTypeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(factionType);

			this.minorFactionNameTooltipTarget.Title = factionTypeMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			this.minorFactionNameTooltipTarget.Description = factionTypeMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for factionType: '{factionType}'");
			this.minorFactionNameTooltipTarget.DebugInfo = $"Faction type: '{factionType}'";
		}

		/// <summary>
		/// Strength is always refreshed; upkeep is refreshed only while ShouldShowMoneyUpkeep keeps
		/// its item visible. Both pass SimulationEntityGUID.Zero as the second GUID.
		/// </summary>
		private void RefreshArmyStats(ArmyCursorSnapshot.Data armyData)
		{
			this.armyStrengthStatItem.Refresh(armyData.EntityGUID, SimulationEntityGUID.Zero, armyData.CombatStrength);

			this.armyUpkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(armyData.EmpireIndex);

			if(this.armyUpkeepStatItem.UITransform.VisibleSelf)
			{
				this.armyUpkeepStatItem.Refresh(armyData.EntityGUID, SimulationEntityGUID.Zero, armyData.Upkeep);
			}
		}

		/// <summary>
		/// The panel is refreshed against the second-line layout and right margin before its
		/// visibility is applied, and only when it will be shown.
		/// </summary>
		private void RefreshStatuses(ArmyCursorSnapshot.Data armyData)
		{
			bool shouldBeVisible = this.entityStatusPanel.ShouldBeShown(ref armyData.StatusSummary);

			if(shouldBeVisible)
			{
				this.entityStatusPanel.Refresh(ref armyData.StatusSummary, this.secondLineLayout, this.rightStatusMargin);
			}

			this.entityStatusPanel.UpdateVisibility(shouldBeVisible, false);
		}

		/// <summary>
		/// Opens and focuses the rename text field; hiding the index label is left to
		/// RenameTextFieldVisibilityChanged.
		/// </summary>
		private void ArmyRenameButton_LeftClick()
		{
			this.renameEntityComponent.UpdateTextFieldVisibilityAndFocus(true);
		}

		/// <summary>
		/// The step is +1 here and -1 in the previous-button handler.
		/// </summary>
		private void NextArmyButton_LeftClick(IUIButton button)
		{
			ArmyScreen.SelectNextArmy(1);
		}
		private void PreviousArmyButton_LeftClick(IUIButton button)
		{
			ArmyScreen.SelectNextArmy(-1);
		}

		/// <summary>
		/// Centers on the tile stored in the cursor snapshot rather than on any army data passed to
		/// Refresh.
		/// </summary>
		private void CenterCameraAtCurrentArmyButton_LeftClick(IUIButton button)
		{
			Presentation.Presentation.PresentationCameraController.CenterCameraAt(Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex);
		}

		/// <summary>
		/// Closing is done by switching to the default cursor rather than by hiding this panel
		/// directly.
		/// </summary>
		private void CloseButton_LeftClick(IUIButton source)
		{
			Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// Keeps the same rule as RefreshPreviousNextButtonsAndArmyIndex: the previous button's
		/// visibility carries the "more than one army and army found" result, and the text field
		/// must be hidden.
		/// </summary>
		private void RenameTextFieldVisibilityChanged(bool visibility)
		{
			this.armyIndexLabel.UITransform.VisibleSelf = !visibility && this.previousArmyButton.UITransform.VisibleSelf;
		}

		/// <summary>
		/// With the screen shown, the shortcut steps to the next army and plays the next button's
		/// click sound because no click happened. Otherwise it opens on the first army.
		/// </summary>
		[Presentation.PresentationShortcut(Presentation.PresentationGameShortcut.ShortcutNextArmy, "Presentation.Game.{0}")]
		private static void ShortcutNextArmy()
		{
			// Allow to show the first army screen with the shortcut when not opened
			ArmyScreen armyScreen = WindowsUtils.GetWindow<ArmyScreen>();

			if(armyScreen.Shown)
			{
				ArmyScreen.SelectNextArmy(1);

				armyScreen.HeaderPanel.NextArmyButton.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
			}
			else
			{
				ArmyScreen.SelectFirstArmy();
			}
		}
		/// <summary>
		/// Mirrors ShortcutNextArmy with a -1 step, but a closed screen still opens on the first
		/// army, not the last.
		/// </summary>
		[Presentation.PresentationShortcut(Presentation.PresentationGameShortcut.ShortcutPreviousArmy, "Presentation.Game.{0}")]
		private static void ShortcutPreviousArmy()
		{
			// Allow to show the first army screen with the shortcut when not opened
			ArmyScreen armyScreen = WindowsUtils.GetWindow<ArmyScreen>();

			if(armyScreen.Shown)
			{
				ArmyScreen.SelectNextArmy(-1);

				armyScreen.HeaderPanel.PreviousArmyButton.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
			}
			else
			{
				ArmyScreen.SelectFirstArmy();
			}
		}
	}
}
