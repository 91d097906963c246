/*
 * Shows the selected battle contender's army in a side window with a header, three tab panels (in
 * battle, reinforcement, external support) and an animated expand/collapse. PostLoad wires the
 * toggle, the animator and the tabs, and fills allPanels, which the code indexes by casting a
 * BattleArmyScreenMode to int. OnBeginShow gets the battle screen, binds the header, opens the
 * in-battle tab and expands instantly; OnEndHide undoes this in reverse. Lifecycle, input and
 * refresh calls are forwarded to the panels. The interface methods map unit selection to and from
 * the presentation cursor controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyrotor;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	public class BattleArmyScreen : GameWindow, IBattleArmyScreen
	{
		[SerializeField]
		private UIAnimatorComponent expandAnimator;

		[Header("Header")]
		[SerializeField]
		private BattleArmyScreen_HeaderPanel headerPanel;

		[SerializeField]
		private UIToggle expandToggle;

		[SerializeField]
		private UITooltip expandToggleTooltip;

		[Header("Tabs")]
		[SerializeField]
		private UIShowable tabsShowable;

		[SerializeField]
		private BattleArmyScreen_TabItem inBattleTab;

		[SerializeField]
		private BattleArmyScreen_TabItem reinforcementTab;

		[SerializeField]
		private BattleArmyScreen_TabItem externalSupportTab;

		[Header("Panels")]
		[SerializeField]
		private BattleArmyScreen_InBattlePanel inBattlePanel;

		[SerializeField]
		private BattleArmyScreen_ExternalSupportPanel externalSupportPanel;

		[SerializeField]
		private BattleArmyScreen_ReinforcementPanel reinforcementPanel;

		/// <summary>
		/// Count means no tab is open. It is the starting value, and OnEndHide resets to it so the
		/// next show's SetCurrentMode is not skipped as a repeat of the same mode.
		/// </summary>
		public BattleArmyScreenMode CurrentBattleArmyScreenMode { get; private set; } = BattleArmyScreenMode.Count;

		/// <summary>
		/// Set in OnBeginShow and cleared in OnEndHide, so Refresh and the interface methods that
		/// read it only work while the window is shown.
		/// </summary>
		private IBattleScreen battleScreen;

		/// <summary>
		/// Filled in PostLoad with three slots. A null slot is skipped by the ?. calls, and
		/// SetCurrentMode refuses a mode whose slot is null.
		/// </summary>
		private IBattleArmyScreenPanel[] allPanels;

		/// <summary>
		/// Expanding and Collapsing are set when an animated Expand starts.
		/// ExpandAnimator_InProgressChange turns them into Expanded or Collapsed when the animation
		/// stops.
		/// </summary>
		private UIExpandState currentExpandState;
		UITransform IBattleArmyScreen.UITransform => base.UITransform;

		float IBattleArmyScreen.MaximumHeight => PositioningUtils.GetRightSelectionWindowMaximumHeight(base.UITransform.TopAnchor, base.UITransform.BottomAnchor);

		IBattleScreen IBattleArmyScreen.BattleScreen => battleScreen;

		/// <summary>
		/// When selecting, an existing BattleUnitCursor is reused by switching its unit; otherwise
		/// the battle report unit cursor is opened. When deselecting, the cursor steps back only if
		/// it points at this GUID. Every path after the early returns ends with a tutorial update.
		/// </summary>
		void IBattleArmyScreen.SelectUnit(SimulationEntityGUID entityGUID, bool selected)
		{
			if (battleScreen.PresentationBattle == null)
			{
				return;
			}
			// An invalid GUID is an error only when selecting. Deselecting with one just fails to
			// match any cursor.
			if (selected && !entityGUID.IsValid)
			{
				Diagnostics.LogError("Couldn't find any entity corresponding to GUID: '" + entityGUID.ToString() + "' in the Battle: '" + battleScreen.PresentationBattle.BattleGuid.ToString() + "'");
				return;
			}
			if (selected)
			{
				// If no battle unit is found for the GUID, the cursor is left as it is.
				battleScreen.PresentationBattle.TryGetBattleUnit(entityGUID, out var battleUnit);
				if (battleUnit != null)
				{
					if (!(Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor))
					{
						Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor(battleUnit);
					}
					else
					{
						battleUnitCursor.ChangeSelectedBattleUnit(battleUnit);
					}
				}
			}
			else if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor currentBattleUnitCursor && currentBattleUnitCursor.BattleUnitGuid == entityGUID)
			{
				currentBattleUnitCursor.Back();
			}
			Presentation.PresentationTutorialController.ForceUpdate();
		}

		/// <summary>
		/// The cursor unit's battle GUID is used when it is valid, and its unit GUID otherwise. So
		/// a unit that has a valid battle GUID cannot be matched by its plain unit GUID.
		/// </summary>
		bool IBattleArmyScreen.IsBattleUnitSelected(SimulationEntityGUID entityGUID)
		{
			if (!entityGUID.IsValid)
			{
				return false;
			}
			BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
			if (battleUnitCursor == null)
			{
				return false;
			}
			PresentationBattleUnit battleUnit = battleUnitCursor.BattleUnit;
			if (battleUnit == null)
			{
				return false;
			}
			BattleReportUnitInfo battleUnitInfoRef = battleUnit.BattleUnitInfoRef;
			SimulationEntityGUID simulationEntityGUID = (battleUnitInfoRef.BattleUnitGuid.IsValid ? battleUnitInfoRef.BattleUnitGuid : battleUnitInfoRef.UnitGuid);
			return entityGUID == simulationEntityGUID;
		}

		void IBattleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(SimulationEntityGUID simulationEntityGUID)
		{
			Presentation.PresentationCursorController.ChangeToBattleReportExternalSupportCursor(battleScreen.PresentationBattle.BattleGuid, simulationEntityGUID);
		}

		bool IBattleArmyScreen.IsExternalEntitySelected(SimulationEntityGUID simulationEntityGUID)
		{
			BattleExternalSupportSnapshot.Data presentationData = Snapshots.BattleExternalSupportSnapshot.PresentationData;
			// Nothing counts as selected without a valid collection and at least one selected
			// unit.
			if (presentationData.SelectedUnitCount <= 0 || !presentationData.SelectedCollectionGUID.IsValid)
			{
				return false;
			}
			// Only the first SelectedUnitCount entries of the array are live. For example, with a
			// count of 2, a GUID found at index 3 returns false.
			int selectedIndex = Array.IndexOf(presentationData.SelectedUnitGuids, simulationEntityGUID);
			if (selectedIndex >= 0)
			{
				return selectedIndex < presentationData.SelectedUnitCount;
			}
			return false;
		}

		public override IEnumerator OnPresentationStarted()
		{
			// Base setup runs before the panels start. Shutdown uses the reverse order: panels
			// first, then base.
			yield return base.OnPresentationStarted();
			int panelCount = allPanels.Length;
			for (int i = 0; i < panelCount; i++)
			{
				allPanels[i].OnPresentationStarted();
			}
		}

		public override void OnPresentationShuttingDown()
		{
			int panelCount = allPanels.Length;
			for (int i = 0; i < panelCount; i++)
			{
				allPanels[i].OnPresentationShuttingDown();
			}
			base.OnPresentationShuttingDown();
		}

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			// Panels get the event first, in array order, and the first one that consumes it ends
			// the search. Escape then resets the cursor to the default and is consumed.
			int panelCount = allPanels.Length;
			for (int i = 0; i < panelCount; i++)
			{
				if (allPanels[i].CatchNextInputEvent(ref inputEvent))
				{
					return true;
				}
			}
			if (inputEvent.IsEscapeKey())
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor();
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// A request that matches a settled state is ignored. A reverse request during an animation
		/// passes through and only flips the direction of the running animator.
		/// </summary>
		public void Expand(bool expand, bool instant = false)
		{
			if (expand && currentExpandState == UIExpandState.Expanded)
			{
				return;
			}
			if (!expand && currentExpandState == UIExpandState.Collapsed)
			{
				return;
			}
			if (expand && CurrentBattleArmyScreenMode != BattleArmyScreenMode.Count)
			{
				// The panel is refreshed before it becomes visible, so it opens with current data.
				allPanels[(int)CurrentBattleArmyScreenMode]?.RefreshNow();
			}
			if (instant)
			{
				currentExpandState = (expand ? UIExpandState.Expanded : UIExpandState.Collapsed);
				// Snaps the animator to its end (1) or start (0) instead of playing it.
				expandAnimator.ResetAtRatio(expand ? 1 : 0, true);
				allPanels[(int)CurrentBattleArmyScreenMode]?.UpdateVisibility(expand, instant);
				tabsShowable.UpdateVisibility(expand, instant);
				RefreshExpandToggle();
			}
			else
			{
				currentExpandState = (expand ? UIExpandState.Expanding : UIExpandState.Collapsing);
				expandAnimator.IsReversed = !expand;
				// Play is called only when the animator is idle. A running animation changes
				// course through IsReversed alone.
				if (!expandAnimator.InProgress)
				{
					expandAnimator.Play();
				}
				allPanels[(int)CurrentBattleArmyScreenMode]?.UpdateVisibility(expand, instant);
				tabsShowable.UpdateVisibility(expand, instant);
				RefreshExpandToggle();
			}
		}

		/// <summary>
		/// The order is: check the slot, skip a repeat, hide the old panel instantly, show and
		/// refresh the new one, store the mode, then update the tabs. Only the tab whose
		/// CurrentMode equals the new mode is switched on. A mode with no panel logs an error and
		/// changes nothing.
		/// </summary>
		public void SetCurrentMode(BattleArmyScreenMode mode)
		{
			IBattleArmyScreenPanel battleArmyScreenPanel = allPanels[(int)mode];
			if (battleArmyScreenPanel == null)
			{
				Diagnostics.LogError("BattleArmyScreenMode '{0}' is not implemented!", mode);
				return;
			}
			if (mode == CurrentBattleArmyScreenMode)
			{
				return;
			}
			if (CurrentBattleArmyScreenMode != BattleArmyScreenMode.Count)
			{
				allPanels[(int)CurrentBattleArmyScreenMode]?.Hide(instant: true);
			}
			battleArmyScreenPanel.Show(false);
			battleArmyScreenPanel.RefreshNow();
			CurrentBattleArmyScreenMode = mode;
			inBattleTab.SetState(CurrentBattleArmyScreenMode == inBattleTab.CurrentMode);
			externalSupportTab.SetState(CurrentBattleArmyScreenMode == externalSupportTab.CurrentMode);
			reinforcementTab.SetState(CurrentBattleArmyScreenMode == reinforcementTab.CurrentMode);
			Presentation.PresentationTutorialController.NotifyBattleArmyScreenTabOpened(CurrentBattleArmyScreenMode);
		}

		public void RefreshSpecificUnitAfterChoreography(SimulationEntityGUID battleUnitGUID)
		{
			// Only acts while the in-battle tab is open and expanding or expanded. The unit must
			// also belong to a participant of the selected contender. When Participants is null
			// the count is 0, so nothing is refreshed.
			if (currentExpandState != UIExpandState.Expanding && currentExpandState != UIExpandState.Expanded)
			{
				return;
			}
			if (CurrentBattleArmyScreenMode != BattleArmyScreenMode.InBattle)
			{
				return;
			}
			bool isUnitInContender = false;
			ref PresentationBattleContender selectedPresentationBattleContender = ref battleScreen.GetSelectedPresentationBattleContender();
			int participantCount = selectedPresentationBattleContender.Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				if (selectedPresentationBattleContender.Participants[i].ContainsUnit(battleUnitGUID))
				{
					isUnitInContender = true;
					break;
				}
			}
			if (isUnitInContender)
			{
				inBattlePanel.RefreshSpecificUnitAfterChoreography(battleUnitGUID);
			}
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			headerPanel.PostLoad(this);
			expandToggle.Switch += ExpandToggle_Switch;
			expandAnimator.InProgressChange += ExpandAnimator_InProgressChange;
			inBattleTab.Bind(BattleArmyScreenMode.InBattle, BattleArmyScreen_TabSwitch);
			externalSupportTab.Bind(BattleArmyScreenMode.ExternalSupport, BattleArmyScreen_TabSwitch);
			reinforcementTab.Bind(BattleArmyScreenMode.Reinforcement, BattleArmyScreen_TabSwitch);
			// Resizing a null array creates a new one. The slot order, and not the field order,
			// decides which mode maps to which panel.
			Array.Resize(ref allPanels, 3);
			allPanels[0] = inBattlePanel;
			allPanels[1] = reinforcementPanel;
			allPanels[2] = externalSupportPanel;
			int panelCount = allPanels.Length;
			for (int i = 0; i < panelCount; i++)
			{
				allPanels[i]?.PostLoad(this);
			}
		}

		protected override void PreUnload()
		{
			headerPanel.PreUnload();
			expandToggle.Switch -= ExpandToggle_Switch;
			expandAnimator.InProgressChange -= ExpandAnimator_InProgressChange;
			inBattleTab.Unbind();
			externalSupportTab.Unbind();
			reinforcementTab.Unbind();
			// The null guard covers an unload that happens when PostLoad never filled the array.
			int panelCount = allPanels?.Length ?? 0;
			for (int i = 0; i < panelCount; i++)
			{
				allPanels[i]?.PreUnload();
			}
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Must come first, because SetCurrentMode, Expand and the header binding below all
			// read the battle screen.
			battleScreen = WindowsUtils.GetWindow<BattleScreen>();
			PresentationParticipant mainParticipant = battleScreen.GetSelectedPresentationBattleContender().GetMainParticipant();
			headerPanel.Bind(mainParticipant.EmpireIndex, mainParticipant.ParticipantInfo.ArmyFlags);
			// The mode is set before Expand, so the instant expand acts on the in-battle panel.
			SetCurrentMode(BattleArmyScreenMode.InBattle);
			Expand(expand: true, instant: true);
			base.UITransform.InteractiveSelf = true;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			base.UITransform.InteractiveSelf = false;
		}

		protected override void OnEndHide(bool instant)
		{
			// The open panel is hidden and the mode reset before all panels are cleared. The
			// battle screen is dropped last, and the tutorial hears of the close after the base
			// hide.
			headerPanel.Unbind();
			if (CurrentBattleArmyScreenMode != BattleArmyScreenMode.Count)
			{
				allPanels[(int)CurrentBattleArmyScreenMode]?.Hide(instant: true);
				CurrentBattleArmyScreenMode = BattleArmyScreenMode.Count;
			}
			int panelCount = allPanels?.Length ?? 0;
			for (int i = 0; i < panelCount; i++)
			{
				allPanels[i]?.Clear();
			}
			battleScreen = null;
			base.OnEndHide(instant);
			Presentation.PresentationTutorialController.NotifyBattleArmyScreenTabClosed();
		}

		protected override void Refresh()
		{
			base.Refresh();
			ref PresentationBattleContender contender = ref battleScreen.GetSelectedPresentationBattleContender();
			headerPanel.Refresh(battleScreen.PresentationBattle, ref contender);
			// The header is always refreshed, but the current panel only while it is expanding or
			// expanded. A collapsed panel instead gets refreshed by Expand when it reopens.
			if ((currentExpandState == UIExpandState.Expanding || currentExpandState == UIExpandState.Expanded) && CurrentBattleArmyScreenMode != BattleArmyScreenMode.Count)
			{
				allPanels[(int)CurrentBattleArmyScreenMode]?.RefreshNow();
			}
			int numberOfInBattleUnits = contender.GetNumberOfInBattleUnits();
			RefreshTab(inBattleTab, numberOfInBattleUnits, "%BattleArmyScreenModeInBattleTabFormat");
			int numberOfExternalSupportMilitaryForces = global::Cyrotor.Mercury.UI.Utils.GameUtils.MilitaryForce.GetNumberOfExternalSupportMilitaryForces(contender.EmpireIndex);
			RefreshTab(externalSupportTab, numberOfExternalSupportMilitaryForces, "%BattleArmyScreenModeExternalSupportTabFormat");
			// Stays 0 when the scenario disables deploying units in battle, and RefreshTab then
			// makes that tab non-interactive.
			int reinforcementCount = 0;
			if (ScenarioUtils.IsActionEnabled(ActionType.DeployUnitInBattle))
			{
				reinforcementCount = contender.GetNumberOfExternalOrReinforcementParticipantsWithUndeployedUnits(battleScreen.PresentationBattle);
			}
			RefreshTab(reinforcementTab, reinforcementCount, "%BattleArmyScreenModeReinforcementTabFormat");
		}

		/// <summary>
		/// A positive count shows the localized format filled with that count and makes the tab
		/// clickable. For example, 3 units gives the in-battle format with 3. A count of 0 shows
		/// the tab's plain title (or error text if its UIMapper is missing) and disables clicks.
		/// </summary>
		private void RefreshTab(BattleArmyScreen_TabItem tabItem, int numberOfEntities, string multipleEntitiesFormat)
		{
			string title = string.Empty;
			if (numberOfEntities > 0)
			{
				title = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize(multipleEntitiesFormat, numberOfEntities, false);
			}
			else
			{
				title = tabItem.UIMapper?.Title ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText($"Missing UIMapper for BattleArmyScreenMode value '{tabItem.CurrentMode}'.");
			}
			tabItem.RefreshTitle(title);
			tabItem.UITransform.InteractiveSelf = numberOfEntities > 0;
		}

		private void RefreshExpandToggle()
		{
			// Expanding counts as expanded, so the tooltip offers to reduce the window as soon as
			// expansion begins.
			bool isExpanded = currentExpandState == UIExpandState.Expanding || currentExpandState == UIExpandState.Expanded;
			expandToggleTooltip.Message = (isExpanded ? "%BattleArmyScreenReduceTitle" : "%BattleArmyScreenExpandTitle");
			expandToggle.State = isExpanded;
		}

		private void BattleArmyScreen_TabSwitch(BattleArmyScreenMode mode)
		{
			// A unit cursor is replaced by the battle report cursor before any tab other than
			// in-battle opens.
			if (mode != BattleArmyScreenMode.InBattle && Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor)
			{
				Presentation.PresentationCursorController.ChangeToBattleReportCursor(battleScreen.PresentationBattle.BattleGuid);
			}
			SetCurrentMode(mode);
		}

		private void ExpandToggle_Switch(IUIToggle toggle, bool state)
		{
			// The toggle's new state is passed on as an animated expand or collapse.
			Expand(state);
		}

		private void ExpandAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
		{
			// Only the end of an animation is handled. IsReversed tells which end was reached:
			// reversed means collapsed.
			if (!inProgress)
			{
				currentExpandState = (source.IsReversed ? UIExpandState.Collapsed : UIExpandState.Expanded);
			}
		}
	}
}
