/*
 * Shows the unit details panel for an army or squadron cursor. It tracks which force is bound and
 * how many units are selected, and switches its child widgets to match. PostLoad wires the buttons
 * and finds the stats and actions panels among the children, so it must run before Bind, Refresh
 * or PreUnload. Bind copies the force's identity into a small cache struct. Each Refresh updates
 * that cache, then shows one of three views: the "select units" advice, a single-unit view (title,
 * rename, class, stats, status), or a selected-count line. The close button clears the selection
 * through the cursor type the cache records.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class MilitaryForceUnitManagementPanel<TData> : UIShowable where TData : Cyrotor.Mercury.Interop.Snapshot.Data
	{
		/// <summary>
		/// Starts at -1 so the first Refresh always counts as a change and replays the content
		/// animation.
		/// </summary>
		private int previousNumberOfSelectedUnits = -1;

		/// <summary>
		/// A mutable struct held in a field, so Bind, Refresh and Unbind change this instance in
		/// place. It stays at Invalid values until Bind fills it.
		/// </summary>
		private MilitaryForceCache militaryForceCache = MilitaryForceCache.Invalid;

		/// <summary>
		/// Passed to the rename button as its hiding mask in PostLoad. A unit failing with any of
		/// these flags hides the button instead of only disabling it.
		/// </summary>
		private static readonly Cyrotor.Mercury.Interop.ArmyActionFailureFlags RenameUnitHidingFailureFlags = Cyrotor.Mercury.Interop.ArmyActionFailureFlags.NotFocusedUnitForActions | Cyrotor.Mercury.Interop.ArmyActionFailureFlags.UnitIsAutomated;

		[SerializeField]
		private UIShowable contentShowable;

		[SerializeField]
		private UILabel selectUnitsAdvice;

		[SerializeField]
		private UILabel numberOfSelectedUnits;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UITransform additionalDetailsGroup;

		[Header("Unit Details")]
		[SerializeField]
		private Cyrotor.UI.Layouts.UITable1D statsAndStatusLayout;

		[SerializeField]
		private UnitManagementPanel_ClassAndSpecialty classAndSpecialty;

		[SerializeField]
		private EntityStatusPanel entityStatusPanel;

		[SerializeField]
		private RenameEntityComponent renameEntityComponent;

		[SerializeField]
		private ArmyActionItem_Button unitRenameButton;

		/// <summary>
		/// While true, RefreshRename leaves the rename button's visibility alone and keeps the
		/// button non-interactive.
		/// </summary>
		private bool renameTextFieldFocused;

		/// <summary>
		/// True only when both rename parts are assigned. Every rename call checks it, so the panel
		/// also works without them.
		/// </summary>
		private bool hasRenameComponents;

		private IUnitStatsPanel<Cyrotor.Mercury.Interop.UnitInfo> unitStatsPanel;

		private IUnitActionsPanel<TData, Cyrotor.Mercury.Interop.UnitInfo> unitActionsPanel;

		private IMilitaryForceScreen militaryForceScreen;

		/// <summary>
		/// Consumes the event only when it is an exit event and the rename component reports that
		/// it caught it. Any other event falls through to other handlers.
		/// </summary>
		public bool CatchNextInputEvent(ref InputEvent inputEvent)
		{
			return inputEvent.IsExitEvent() && renameEntityComponent.CatchNextExitEventIFN();
		}

		public float GetWantedHeight()
		{
			return UITransform.Height;
		}

		public void PostLoad(IMilitaryForceScreen client)
		{
			militaryForceScreen = client;
			hasRenameComponents = renameEntityComponent != null && unitRenameButton != null;
			if (hasRenameComponents)
			{
				renameEntityComponent.PostLoad(RenameEntityComponent.StandardTextValidation);
				unitRenameButton.LeftClick += UnitRenameButton_LeftClick;
				// No flags disable the button at bind time. Only the hiding mask is passed here;
				// later failures come from SetFailures.
				unitRenameButton.Bind(Cyrotor.Mercury.Interop.ArmyActionType.ArmyRename, ActionItemTooltipAutoFill.All, Cyrotor.Mercury.Interop.ArmyActionFailureFlags.None, RenameUnitHidingFailureFlags);
			}
			closeButton.LeftClick += CloseButton_LeftClick;
			// Starts hidden without animation. OnBeginHide hides contentShowable too.
			Hide(true);
			// The stats and actions panels are found by interface among the children, not assigned
			// in the inspector.
			unitStatsPanel = base.transform.GetComponentInChildren<IUnitStatsPanel<Cyrotor.Mercury.Interop.UnitInfo>>();
			unitActionsPanel = base.transform.GetComponentInChildren<IUnitActionsPanel<TData, Cyrotor.Mercury.Interop.UnitInfo>>();
			entityStatusPanel.PostLoad();
			unitStatsPanel.PostLoad();
			unitActionsPanel.PostLoad(militaryForceScreen, UITransform);
			classAndSpecialty.PostLoad();
		}

		/// <summary>
		/// Undoes PostLoad. Clearing hasRenameComponents makes a second call skip the rename
		/// teardown.
		/// </summary>
		public void PreUnload()
		{
			militaryForceScreen = null;
			unitStatsPanel.PreUnload();
			unitActionsPanel.PreUnload();
			unitStatsPanel.PreUnload();
			unitStatsPanel = null;
			unitActionsPanel = null;
			if (hasRenameComponents)
			{
				unitRenameButton.LeftClick -= UnitRenameButton_LeftClick;
				unitRenameButton.Unbind();
				renameEntityComponent.PreUnload();
				hasRenameComponents = false;
			}
			closeButton.LeftClick -= CloseButton_LeftClick;
			entityStatusPanel.PreUnload();
		}

		/// <summary>
		/// Only army and squadron snapshots fill the cache, and only its identity fields.
		/// NumberOfUnits and BelongsToLocalEmpire wait for the next Refresh.
		/// </summary>
		public void Bind(TData data)
		{
			if (data is Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data2)
			{
				militaryForceCache.Bind(data2);
			}
			if (data is Cyrotor.Mercury.Interop.SquadronCursorSnapshot.Data data3)
			{
				militaryForceCache.Bind(data3);
			}
			unitActionsPanel.Bind();
		}

		/// <summary>
		/// Resets the cache to the same values as Invalid and unbinds the child panels.
		/// </summary>
		public void Unbind()
		{
			militaryForceCache.Unbind();
			unitActionsPanel.Unbind();
			entityStatusPanel.Unbind();
			classAndSpecialty.Unbind();
			renameEntityComponent?.Unbind();
		}

		public virtual void Refresh(TData data, Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.UnitInfo> selectedUnitInfos)
		{
			RefreshCache(data);
			// A null list counts as no selection.
			int selectedCount = selectedUnitInfos?.Length ?? 0;
			bool hasSelection = selectedCount > 0;
			bool isSingleSelection = selectedCount == 1;
			bool isMultipleSelection = hasSelection && !isSingleSelection;
			// Replays the content animation only when leaving a count of -1, 0 or 1. For example,
			// 1→3 replays it; 3→2 does not, because every count above one shows the same widgets.
			if (previousNumberOfSelectedUnits != selectedCount && previousNumberOfSelectedUnits <= 1)
			{
				contentShowable.Hide(true);
				contentShowable.Show();
			}
			selectUnitsAdvice.UITransform.VisibleSelf = !hasSelection;
			title.UITransform.VisibleSelf = isSingleSelection;
			if (unitRenameButton != null)
			{
				unitRenameButton.UITransform.VisibleSelf = isSingleSelection;
			}
			numberOfSelectedUnits.UITransform.VisibleSelf = isMultipleSelection;
			additionalDetailsGroup.VisibleSelf = isSingleSelection;
			closeButton.UITransform.VisibleSelf = hasSelection;
			// The cache was refreshed just above, so ownership reflects this frame's snapshot.
			// Only the local empire's forces get actions.
			unitActionsPanel.UITransform.VisibleSelf = militaryForceCache.BelongsToLocalEmpire && hasSelection;
			previousNumberOfSelectedUnits = selectedCount;
			// With nothing selected only the advice label matters, so no further refresh work is
			// done.
			if (!hasSelection)
			{
				return;
			}
			if (isSingleSelection)
			{
				RefreshSingleUnit(ref selectedUnitInfos.Data[0]);
			}
			// Uses the visibility set above as the gate, so actions are refreshed only for owned
			// forces with a selection.
			if (unitActionsPanel.UITransform.VisibleSelf)
			{
				unitActionsPanel.RefreshActions(data, selectedUnitInfos);
			}
			if (numberOfSelectedUnits.UITransform.VisibleSelf)
			{
				// For example, 2 of 5 units gives FormatRatio(2, 5). The English text is the
				// fallback passed to Translate.
				string selectedRatio = Utils.FormatUtils.FormatRatio(selectedCount, militaryForceCache.NumberOfUnits);
				numberOfSelectedUnits.Text = Utils.TextUtils.StartLocalize("%MilitaryForceManagementPanelSelectedUnitCountFormat").AddParam(selectedRatio, selectedCount).Translate(selectedRatio + " units selected");
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Content follows the panel's show with the same instant flag.
			contentShowable.Show(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Content follows the panel's hide with the same instant flag.
			contentShowable.Hide(instant);
		}

		/// <summary>
		/// Leaves the GUID and IsSquadron untouched. These refresh methods update only the count,
		/// the empire index and ownership.
		/// </summary>
		private void RefreshCache(TData data)
		{
			if (data is Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data2)
			{
				militaryForceCache.Refresh(data2);
			}
			if (data is Cyrotor.Mercury.Interop.SquadronCursorSnapshot.Data data3)
			{
				militaryForceCache.Refresh(data3);
			}
		}

		private void RefreshRename(ref Cyrotor.Mercury.Interop.UnitInfo unitInfo)
		{
			if (hasRenameComponents)
			{
				// Rebinds only when the unit changes, so repeated refreshes of the same unit do
				// not unbind and rebind the rename component.
				if (!renameEntityComponent.IsBoundTo(unitInfo.SimulationEntityGUID))
				{
					renameEntityComponent.Unbind();
					renameEntityComponent.Bind(unitInfo.SimulationEntityGUID, unitRenameButton.Button, title);
				}
				if (!renameTextFieldFocused)
				{
					// Visibility follows the unit's failure flags, masked by the hiding flags from
					// PostLoad. It is frozen while the text field is focused.
					unitRenameButton.UpdateVisibility(unitInfo.CanBeRenamedFailureFlags);
				}
				if (unitRenameButton.UITransform.VisibleSelf)
				{
					// Clickable only with no failures and no edit in progress. The failures are
					// still passed on for the tooltip.
					unitRenameButton.SetInteractive(unitInfo.CanBeRenamedFailureFlags == Cyrotor.Mercury.Interop.ArmyActionFailureFlags.None && !renameTextFieldFocused);
					unitRenameButton.SetFailures(ref unitInfo.CanBeRenamedFailureFlags);
				}
			}
		}

		private void RefreshSingleUnit(ref Cyrotor.Mercury.Interop.UnitInfo unitInfo)
		{
			title.Text = unitInfo.EntityName.ToString();
			RefreshRename(ref unitInfo);
			classAndSpecialty.Refresh(unitInfo.UnitDefinitionName);
			unitStatsPanel.RefreshStats(ref unitInfo);
			// A status panel is bound to at most one unit at a time, tracked by its GUID.
			bool shouldShowStatus = entityStatusPanel.ShouldBeShown(ref unitInfo.EntityStatusSummary);
			if (shouldShowStatus)
			{
				if (!entityStatusPanel.IsBoundTo(unitInfo.SimulationEntityGUID))
				{
					entityStatusPanel.Unbind();
					entityStatusPanel.Bind(unitInfo.SimulationEntityGUID);
				}
				entityStatusPanel.Refresh(ref unitInfo.EntityStatusSummary, statsAndStatusLayout);
			}
			// When status is hidden, unbinds once. After that the panel is bound to Zero and this
			// step is skipped.
			if (!shouldShowStatus && !entityStatusPanel.IsBoundTo(Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero))
			{
				entityStatusPanel.Unbind();
			}
			entityStatusPanel.UpdateVisibility(shouldShowStatus);
		}

		private void UnitRenameAction()
		{
			// Acts like a click only when the button is visible and interactive, and plays the
			// click sound itself.
			if (unitRenameButton.UITransform.VisibleSelf && unitRenameButton.UITransform.InteractiveSelf)
			{
				UnitRenameButton_LeftClick();
				unitRenameButton.Button.TryTriggerAudioEvent(Cyrotor.UI.Interactables.InteractivityEventIdentifiers.LeftClick);
			}
		}

		private void UnitRenameButton_LeftClick()
		{
			// Tells the tutorial controller about the button's stamp, then opens and focuses the
			// rename text field.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref unitRenameButton.Stamp);
			renameEntityComponent?.UpdateTextFieldVisibilityAndFocus(true);
		}

		private void CloseButton_LeftClick(IUIButton button)
		{
			// Clears the selection through the cursor type matching the cache. Squadron cursors
			// unselect with all activation flags. If the current cursor is of another type,
			// nothing happens.
			if (militaryForceCache.IsSquadron)
			{
				if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.BaseSquadronCursor baseSquadronCursor))
				{
					return;
				}
				baseSquadronCursor.UnselectAll(Cyrotor.Mercury.Interop.SquadronCursorSnapshot.ActivationFlags.All);
				return;
			}
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.BaseArmyCursor baseArmyCursor))
			{
				return;
			}
			baseArmyCursor.UnselectAll();
		}

		/// <summary>
		/// Bind sets identity (GUID, empire, kind). Refresh sets the empire, unit count and
		/// ownership. Unbind gives the same values as Invalid.
		/// </summary>
		public struct MilitaryForceCache
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

			public int EmpireIndex;

			public int NumberOfUnits;

			public bool IsSquadron;

			public bool BelongsToLocalEmpire;

			/// <summary>
			/// -1 for the empire index and unit count marks "no force bound".
			/// </summary>
			public static readonly MilitaryForceCache Invalid = new MilitaryForceCache
			{
				SimulationEntityGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero,
				EmpireIndex = -1,
				NumberOfUnits = -1,
				IsSquadron = false,
				BelongsToLocalEmpire = false
			};

			public void Bind(Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data armyData)
			{
				SimulationEntityGUID = armyData.EntityGUID;
				EmpireIndex = armyData.EmpireIndex;
				IsSquadron = false;
			}

			public void Bind(Cyrotor.Mercury.Interop.SquadronCursorSnapshot.Data squadronData)
			{
				SimulationEntityGUID = squadronData.EntityGUID;
				EmpireIndex = squadronData.EmpireIndex;
				IsSquadron = true;
			}

			public void Unbind()
			{
				SimulationEntityGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
				EmpireIndex = -1;
				NumberOfUnits = -1;
				IsSquadron = false;
				BelongsToLocalEmpire = false;
			}

			public void Refresh(Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data armyData)
			{
				EmpireIndex = armyData.EmpireIndex;
				NumberOfUnits = armyData.NumberOfUnits;
				Cyrotor.Mercury.Interop.EmpireInfo currentEmpireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
				// Ownership is plain equality between the force's empire index and the current
				// empire's index.
				BelongsToLocalEmpire = currentEmpireInfo.EmpireIndex == EmpireIndex;
			}

			public void Refresh(Cyrotor.Mercury.Interop.SquadronCursorSnapshot.Data squadronData)
			{
				EmpireIndex = squadronData.EmpireIndex;
				NumberOfUnits = squadronData.NumberOfUnits;
				Cyrotor.Mercury.Interop.EmpireInfo currentEmpireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
				BelongsToLocalEmpire = currentEmpireInfo.EmpireIndex == EmpireIndex;
			}
		}
	}
}
