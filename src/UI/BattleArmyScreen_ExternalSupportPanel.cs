/*
 * Lists the battle's external supports in two sections, air supports as squadrons and army
 * supports as armies, and docks a unit management panel under the item whose units are selected.
 * Selection is not stored here: the IExternalSupportPanel methods write it to the
 * BattleExternalSupportSnapshot, and each Refresh reads it back from that snapshot's presentation
 * data before redrawing the groups and the docked panel. Multi-selection comes from an on-screen
 * toggle or from the Ctrl and Shift multi-selection actions, which are subscribed between
 * OnPresentationStarted and OnPresentationShuttingDown. PostLoad must run before the panel is
 * shown, since it hands the screen and this panel to both groups and the management panel.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using KeyBinding = Cyrotor.Framework.Input.ActionMapDefinition.KeyBinding;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleArmyScreen_ExternalSupportPanel : UIPanel, IBattleArmyScreenPanel, IExternalSupportPanel
	{
		[UnityEngine.SerializeField]
		private UIScrollView scrollview;

		[UnityEngine.SerializeField]
		private UIToggleWithSlider multiSelectionToggle;

		[UnityEngine.SerializeField]
		private UITooltip multiSelectionToggleTooltip;

		[UnityEngine.SerializeField]
		private HorizontalSeparator squadronsTitleSeparator;

		[UnityEngine.SerializeField]
		private BattleArmyScreen_BattleExternalSupportItemsGroup squadronsItemsGroup;

		[UnityEngine.SerializeField]
		private HorizontalSeparator armiesTitleSeparator;

		[UnityEngine.SerializeField]
		private BattleArmyScreen_BattleExternalSupportItemsGroup armiesItemsGroup;

		[UnityEngine.SerializeField]
		private BattleArmyScreen_ExternalSupportUnitManagementPanel unitManagementPanel;

		private IBattleArmyScreen battleArmyScreen;

		private BattleExternalSupport selectedBattleExternalSupport;

		private ListOfStruct<BattleExternalUnit> selectedBattleExternalUnits = new ListOfStruct<BattleExternalUnit>();

		private KeyBinding ctrlActionKeyBinding;

		private KeyBinding shiftActionKeyBinding;

		private bool isCtrlBehaviorPressed;

		private bool isShiftBehaviorPressed;

		private ActionSubscriptionID multiSelectionCtrlBehaviorID = ActionSubscriptionID.Zero;

		private ActionSubscriptionID multiSelectionShiftBehaviorID = ActionSubscriptionID.Zero;

		/// <summary>
		/// Ctrl behaviour counts as active while its action is held or while the toggle is on, so
		/// the toggle gives pointer-only users the same behaviour. Shift has no such toggle check
		/// of its own.
		/// </summary>
		bool IExternalSupportPanel.IsCtrlBehaviorActivated
		{
			get
			{
				return isCtrlBehaviorPressed || multiSelectionToggle.Toggle.State;
			}
		}

		bool IExternalSupportPanel.IsShiftBehaviorActivated
		{
			get
			{
				return isShiftBehaviorPressed;
			}
		}

		/// <summary>
		/// Selection is kept within one collection: picking a unit from a support other than the
		/// selected one first clears the whole previous selection, so the selected units never span
		/// two supports.
		/// </summary>
		void IExternalSupportPanel.SelectUnitItem(UnitItem_Toggle sourceUnitItem, SimulationEntityGUID unitCollectionGUID)
		{
			SimulationEntityGUID selectedCollectionGUID = Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedCollectionGUID;
			if (selectedCollectionGUID != unitCollectionGUID)
			{
				Snapshots.BattleExternalSupportSnapshot.UnselectAllUnits();
			}
			Snapshots.BattleExternalSupportSnapshot.SelectUnit(sourceUnitItem.SimulationEntityGUID, unitCollectionGUID);
		}

		void IExternalSupportPanel.UnselectUnitItem(UnitItem_Toggle sourceUnitItem, SimulationEntityGUID unitCollectionGUID)
		{
			Snapshots.BattleExternalSupportSnapshot.UnselectUnit(sourceUnitItem.SimulationEntityGUID, unitCollectionGUID);
		}

		/// <summary>
		/// Requests for a collection that is not the selected one are ignored, so clearing from one
		/// item cannot wipe a selection held in another.
		/// </summary>
		void IExternalSupportPanel.UnselectAll(SimulationEntityGUID unitCollectionGUID)
		{
			SimulationEntityGUID selectedCollectionGUID = Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedCollectionGUID;
			if (selectedCollectionGUID == unitCollectionGUID)
			{
				Snapshots.BattleExternalSupportSnapshot.UnselectAllUnits();
			}
		}

		public void RefreshExpandToggle()
		{
			squadronsItemsGroup.RefreshExpandToggle();
			armiesItemsGroup.RefreshExpandToggle();
		}

		void IBattleArmyScreenPanel.PostLoad(IBattleArmyScreen battleArmyScreen)
		{
			this.battleArmyScreen = battleArmyScreen;
			squadronsItemsGroup.PostLoad(this.battleArmyScreen, this);
			armiesItemsGroup.PostLoad(this.battleArmyScreen, this);
			unitManagementPanel.PostLoad(this.battleArmyScreen, this);
		}

		void IBattleArmyScreenPanel.PreUnload()
		{
			squadronsItemsGroup.PreUnload();
			armiesItemsGroup.PreUnload();
			battleArmyScreen = null;
		}

		/// <summary>
		/// The bindings are cached so CatchNextInputEvent can match raw key codes. Each action is
		/// subscribed for both Pressed and Released, so each handler sees the key going down and
		/// coming up.
		/// </summary>
		void IBattleArmyScreenPanel.OnPresentationStarted()
		{
			ctrlActionKeyBinding = InputUtils.GetKeyBinding(InputAction.MultiSelectionCtrlBehaviorInputAction);
			shiftActionKeyBinding = InputUtils.GetKeyBinding(InputAction.MultiSelectionShiftBehaviorInputAction);
			StaticString ctrlActionName = InputAction.MultiSelectionCtrlBehaviorInputAction.ToActionName();
			StaticString shiftActionName = InputAction.MultiSelectionShiftBehaviorInputAction.ToActionName();
			multiSelectionCtrlBehaviorID = Services.GetService<IActionMappingService>().Subscribe(OnMultiSelectionCtrlAction, ctrlActionName, ActionState.Pressed);

			multiSelectionCtrlBehaviorID = Services.GetService<IActionMappingService>().Subscribe(OnMultiSelectionCtrlAction, ctrlActionName, ActionState.Released);

			multiSelectionShiftBehaviorID = Services.GetService<IActionMappingService>().Subscribe(OnMultiSelectionShiftAction, shiftActionName, ActionState.Pressed);

			multiSelectionShiftBehaviorID = Services.GetService<IActionMappingService>().Subscribe(OnMultiSelectionShiftAction, shiftActionName, ActionState.Released);
		}

		/// <summary>
		/// Resets the cached bindings and ends the action subscriptions made in
		/// OnPresentationStarted.
		/// </summary>
		void IBattleArmyScreenPanel.OnPresentationShuttingDown()
		{
			ctrlActionKeyBinding = default(KeyBinding);
			shiftActionKeyBinding = default(KeyBinding);
			multiSelectionCtrlBehaviorID.Unsubscribe();
			multiSelectionShiftBehaviorID.Unsubscribe();
		}

		/// <summary>
		/// Claims any event whose key is the primary or alternate key of either multi-selection
		/// binding. The cast assumes the event key uses Unity's KeyCode numbering.
		/// </summary>
		bool IBattleArmyScreenPanel.CatchNextInputEvent(ref InputEvent inputEvent)
		{
			KeyCode key = (KeyCode)inputEvent.Key;
			if (ctrlActionKeyBinding.KeyCode == key || ctrlActionKeyBinding.AltKeyCode == key || shiftActionKeyBinding.KeyCode == key || shiftActionKeyBinding.AltKeyCode == key)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Empties both groups, drops the cached selected support and resets the scroll view
		/// vertically.
		/// </summary>
		void IBattleArmyScreenPanel.Clear()
		{
			squadronsItemsGroup.Clear();
			armiesItemsGroup.Clear();
			selectedBattleExternalSupport = default(BattleExternalSupport);
			scrollview.ResetVertically(false);
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			squadronsItemsGroup.Show(instant);
			armiesItemsGroup.Show(instant);
			RefreshExpandToggle();
			// A modifier held while the panel was hidden is applied when it shows: the toggle is
			// set on and made non-interactive, so it cannot be switched off while the key is still
			// down.
			bool isModifierHeld = isCtrlBehaviorPressed || isShiftBehaviorPressed;
			multiSelectionToggle.UITransform.InteractiveSelf = !isModifierHeld;
			multiSelectionToggle.SetState(isModifierHeld, true);
		}

		/// <summary>
		/// The order of steps matters: the selected support is read first, the selected units are
		/// resolved from it, and the groups are refreshed so their items exist before the
		/// management panel looks for the selected item among them.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			BattleExternalSupportSnapshot.Data presentationData = Snapshots.BattleExternalSupportSnapshot.PresentationData;
			presentationData.TryGetSelectedExternalSupport(ref selectedBattleExternalSupport);
			FillSelectedBattleExternalUnits(presentationData);
			squadronsItemsGroup.Refresh(presentationData, presentationData.AirSupports, presentationData.AirSupportCount);
			armiesItemsGroup.Refresh(presentationData, presentationData.ArmySupports, presentationData.ArmySupportCount);
			// Each section and its separator are hidden when the filter leaves no supports.
			// Otherwise the title shows the filtered count; for example, three visible squadrons
			// put 3 into the squadrons format.
			bool hasSquadrons = squadronsItemsGroup.NumberOfFilteredExternalSupports > 0;
			squadronsTitleSeparator.UITransform.VisibleSelf = hasSquadrons;
			squadronsItemsGroup.UpdateVisibility(hasSquadrons);
			if (hasSquadrons)
			{
				squadronsTitleSeparator.Title = TextUtils.Localize("%BattleArmyScreeExternalSupportSquadronsFormat", squadronsItemsGroup.NumberOfFilteredExternalSupports);
			}
			bool hasArmies = armiesItemsGroup.NumberOfFilteredExternalSupports > 0;
			armiesTitleSeparator.UITransform.VisibleSelf = hasArmies;
			armiesItemsGroup.UpdateVisibility(hasArmies);
			if (hasArmies)
			{
				armiesTitleSeparator.Title = TextUtils.Localize("%BattleArmyScreeExternalSupportArmiesFormat", armiesItemsGroup.NumberOfFilteredExternalSupports);
			}
			RefreshUnitManagementPanel(presentationData);
			RefreshMultiSelectionToggle();
		}

		/// <summary>
		/// The docked panel is shown only when the snapshot has at least one selected unit and the
		/// cached support has a valid GUID. Otherwise it is detached, and it is also detached when
		/// no item can be found for that support.
		/// </summary>
		private void RefreshUnitManagementPanel(BattleExternalSupportSnapshot.Data externalSupportSnapshotData, bool instant = false)
		{
			if (externalSupportSnapshotData.SelectedUnitCount <= 0 || !((SimulationEntityGUID)selectedBattleExternalSupport.EntityGuid).IsValid)
			{
				unitManagementPanel.DetachIfNecessary(instant);
				return;
			}
			BattleArmyScreen_BattleExternalSupportItem selectedBattleExternalSupportItem = GetSelectedBattleExternalSupportItem();
			if (selectedBattleExternalSupportItem != null)
			{
				unitManagementPanel.AttachTo(selectedBattleExternalSupportItem, instant);
				unitManagementPanel.Refresh(externalSupportSnapshotData, ref selectedBattleExternalSupport, selectedBattleExternalUnits);
			}
			else
			{
				unitManagementPanel.DetachIfNecessary(instant);
			}
		}

		/// <summary>
		/// Searches the armies group first, then the squadrons group. A valid GUID found in neither
		/// group is logged as an error and treated as having no item.
		/// </summary>
		private BattleArmyScreen_BattleExternalSupportItem GetSelectedBattleExternalSupportItem()
		{
			if (!((SimulationEntityGUID)selectedBattleExternalSupport.EntityGuid).IsValid)
			{
				return null;
			}
			BattleArmyScreen_BattleExternalSupportItem selectedSupportItem;
			if (armiesItemsGroup.TryGetSelectedExternalSupport(ref selectedBattleExternalSupport, out selectedSupportItem))
			{
				return selectedSupportItem;
			}
			if (squadronsItemsGroup.TryGetSelectedExternalSupport(ref selectedBattleExternalSupport, out selectedSupportItem))
			{
				return selectedSupportItem;
			}
			Diagnostics.LogError("Couldn't find any " + typeof(BattleArmyScreen_BattleExternalSupportItem).Name + " related to UnitCollectionGUID: '" + selectedBattleExternalSupport.EntityGuid.ToString() + "'.");
			return null;
		}

		/// <summary>
		/// Rebuilt on every refresh. Each selected GUID is looked up in the selected support's
		/// Units, and GUIDs that are not part of that support (index below zero) are skipped. For
		/// example, with A and B selected and only B in the support, the list ends with one entry,
		/// added by ref from the Units array.
		/// </summary>
		private void FillSelectedBattleExternalUnits(BattleExternalSupportSnapshot.Data externalSupportData)
		{
			selectedBattleExternalUnits.Clear();
			if (!((SimulationEntityGUID)selectedBattleExternalSupport.EntityGuid).IsValid)
			{
				return;
			}
			for (int i = 0; i < externalSupportData.SelectedUnitCount; i++)
			{
				int unitIndex = selectedBattleExternalSupport.GetUnitIndex(externalSupportData.SelectedUnitGuids[i]);
				if (unitIndex >= 0)
				{
					ref BattleExternalUnit selectedUnit = ref selectedBattleExternalSupport.Units[unitIndex];
					selectedBattleExternalUnits.Add(ref selectedUnit);
				}
			}
		}

		/// <summary>
		/// Builds the tooltip in the shared GameUtils.StringBuilder, clearing it first: the general
		/// description, then one hint per action that has an input symbol, each hint after a blank
		/// line. An action with no symbol adds nothing.
		/// </summary>
		private void RefreshMultiSelectionToggle()
		{
			string activateOrSelectSymbol = InputUtils.GetActivateOrSelectSymbol();
			string ctrlActionSymbol = InputUtils.GetActionSymbol(InputAction.MultiSelectionCtrlBehaviorInputAction);
			string shiftActionSymbol = InputUtils.GetActionSymbol(InputAction.MultiSelectionShiftBehaviorInputAction);
			GameUtils.StringBuilder.Clear();
			GameUtils.StringBuilder.AppendInNewLine(TextUtils.Localize("%MilitaryForceScreenMultiSelectionToggleDescription", false), "\n");
			if (!string.IsNullOrEmpty(ctrlActionSymbol))
			{
				string ctrlHint = TextUtils.Localize("%MilitaryForceScreenMultiSelectionCtrlBehaviorDescription", ctrlActionSymbol, activateOrSelectSymbol, false, false);
				GameUtils.StringBuilder.AppendInNewLine(ctrlHint, "\n\n");
			}
			if (!string.IsNullOrEmpty(shiftActionSymbol))
			{
				string shiftHint = TextUtils.Localize("%MilitaryForceScreenMultiSelectionShiftBehaviorDescription", shiftActionSymbol, activateOrSelectSymbol, false, false);
				GameUtils.StringBuilder.AppendInNewLine(shiftHint, "\n\n");
			}
			multiSelectionToggleTooltip.Message = GameUtils.StringBuilder.ToString();
		}

		/// <summary>
		/// The held state is recorded even when the panel is hidden, and OnBeginShow applies it
		/// later. The toggle is changed only while the panel is shown and Shift is not held, so the
		/// modifier pressed first keeps control of the toggle; Ctrl changes during a Shift hold
		/// leave it alone.
		/// </summary>
		private void OnMultiSelectionCtrlAction(Cyrotor.Framework.Input.ActionDefinition actionDefinition, ActionState actionState)
		{
			bool isPressed = actionState == ActionState.Pressed;
			isCtrlBehaviorPressed = isPressed;
			if (!base.Shown || actionState == ActionState.All || isShiftBehaviorPressed)
			{
				return;
			}
			// The switch sound plays only when the toggle state actually flips, not on every press
			// or release.
			if (multiSelectionToggle.Toggle.State != isPressed)
			{
				multiSelectionToggle.SetState(isPressed, false);
				multiSelectionToggle.Toggle.TryTriggerAudioEvent(isPressed ? InteractivityEventIdentifiers.SwitchOn : InteractivityEventIdentifiers.SwitchOff);
			}
			multiSelectionToggle.UITransform.InteractiveSelf = !isPressed;
			isCtrlBehaviorPressed = isPressed;
		}

		/// <summary>
		/// Mirrors the Ctrl handler with the roles swapped. Holding Shift while shown also turns
		/// the toggle on, so IsCtrlBehaviorActivated reports true during that hold.
		/// </summary>
		private void OnMultiSelectionShiftAction(Cyrotor.Framework.Input.ActionDefinition actionDefinition, ActionState actionState)
		{
			bool isPressed = actionState == ActionState.Pressed;
			isShiftBehaviorPressed = isPressed;
			if (!base.Shown || actionState == ActionState.All || isCtrlBehaviorPressed)
			{
				return;
			}
			if (multiSelectionToggle.Toggle.State != isPressed)
			{
				multiSelectionToggle.SetState(isPressed, false);
				multiSelectionToggle.Toggle.TryTriggerAudioEvent(isPressed ? InteractivityEventIdentifiers.SwitchOn : InteractivityEventIdentifiers.SwitchOff);
			}
			multiSelectionToggle.UITransform.InteractiveSelf = !isPressed;
		}
	}
}
