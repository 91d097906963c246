/*
 * Drives the action buttons and patrol toggle of a squadron screen for the units currently
 * selected in it. PostLoad subscribes the click handlers and binds each item to its action type,
 * and PreUnload reverses both. RefreshActions copies the selection into two parallel working
 * arrays, then InternalRefreshActions recomputes each item's visibility, interactivity, failures
 * and tooltip from the snapshot's per-action info plus per-unit checks. Click handlers either post
 * orders to the sandbox or switch the presentation cursor into a targeting mode. They read state
 * left by the last refresh: healableUnits, upgradableUnits and the working arrays. A disband order
 * is tracked by a ticket that keeps its button disabled until the order completes, is cancelled or
 * fails.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SquadronScreen_UnitActions : UIComponent, IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>
	{
		[SerializeField]
		private SquadronActionItem_Button healUnitsButton;
		[SerializeField]
		private SquadronActionItem_Button upgradeUnitsButton;
		[SerializeField]
		private SquadronActionItem_Button transferUnitsButton;
		[SerializeField]
		private SquadronActionItem_Button disbandUnitsButton;
		[SerializeField]
		private SquadronActionItem_Button nuclearButton;
		[SerializeField]
		private SquadronActionItem_Button missileStrikeButton;
		[SerializeField]
		private SquadronActionItem_Button airStrikeButton;
		[SerializeField]
		private SquadronActionItem_Toggle patrolToggle;
		private IMilitaryForceScreen militaryForceScreen;
		/// <summary>
		/// Units the last RefreshHealAction reported as healable. HealButton_LeftClick sends these,
		/// not the raw selection.
		/// </summary>
		private List<SimulationEntityGUID> healableUnits = new List<SimulationEntityGUID>();
		/// <summary>
		/// Unit GUID paired with its upgrade name, filled by the last RefreshUpgradeAction and
		/// turned into an order by UpgradeButton_LeftClick.
		/// </summary>
		private List<KeyValuePair<SimulationEntityGUID, StaticString>> upgradableUnits = new List<KeyValuePair<SimulationEntityGUID, StaticString>>();
		private ListOfStruct<ResourceAccessInfo> missingStrategicToHeal = new ListOfStruct<ResourceAccessInfo>();
		private ListOfStruct<ResourceAccessInfo> missingStrategicToUpgrade = new ListOfStruct<ResourceAccessInfo>();
		/// <summary>
		/// Non-null while a disband order is in flight; RefreshDisbandUnitsAction keeps the disband
		/// button disabled until one of the three completion callbacks clears it.
		/// </summary>
		private PostOrderTicket disbandOrderTicket;
		/// <summary>
		/// Parallel to workingSelectedUnitInfosIndex: slot i holds the GUID of the i-th selected
		/// unit, and the other array holds that unit's index in the squadron snapshot's unit lists.
		/// Both start at 16 and are resized to the selection count by RefreshActions.
		/// </summary>
		private SimulationEntityGUID[] workingSelectedUnits = new SimulationEntityGUID[16];
		private int[] workingSelectedUnitInfosIndex = new int[16];
		private static readonly SquadronActionFailureFlags DefaultHidingFailureFlags = SquadronActionFailureFlags.SquadronNotExistOrDead;
		private static readonly SquadronActionFailureFlags PatrolOrAirStrikeHidingFailureFlags = DefaultHidingFailureFlags | SquadronActionFailureFlags.RequireAppropriateUnitFlavour;
		private static readonly SquadronActionFailureFlags NuclearOrMissileStrikeHidingFailureFlags = DefaultHidingFailureFlags | SquadronActionFailureFlags.RequireAppropriateUnitFlavour;
		/// <summary>
		/// Stripped from the snapshot's heal and upgrade flags before the compute calls receive
		/// them by ref.
		/// </summary>
		private static readonly SquadronActionFailureFlags HealAndUpgradeIgnoredFailureFlags = SquadronActionFailureFlags.InsufficientFund | SquadronActionFailureFlags.NotEnoughMoney | SquadronActionFailureFlags.NotEnoughStrategics | SquadronActionFailureFlags.NotCompatibleUnit;
		/// <summary>
		/// Exposes the base component's transform through the panel interface.
		/// </summary>
		UITransform IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.UITransform
		{
			get
			{
				return base.UITransform;
			}
		}

		/// <summary>
		/// Stores the owning screen, needed later by the disband cancel and exception callbacks,
		/// then wires each item to its handler and action type. Only heal and upgrade get a tooltip
		/// controls set and a missing-strategics appendix anchored to tooltipAnchor.
		/// </summary>
		void IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.PostLoad(IMilitaryForceScreen militaryForceScreen, UITransform tooltipAnchor)
		{
			this.militaryForceScreen = militaryForceScreen;
			healUnitsButton.LeftClick += HealButton_LeftClick;
			upgradeUnitsButton.LeftClick += UpgradeButton_LeftClick;
			transferUnitsButton.LeftClick += TransferButton_LeftClick;
			disbandUnitsButton.LeftClick += DisbandButton_LeftClick;
			nuclearButton.LeftClick += NuclearButton_LeftClick;
			missileStrikeButton.LeftClick += MissileButton_LeftClick;
			airStrikeButton.LeftClick += AirStrikeButton_LeftClick;
			patrolToggle.Switch += PatrolToggle_Switch;
			healUnitsButton.Bind(SquadronActionType.HealUnits, TooltipUtils.ActionControlsWithCosts, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, DefaultHidingFailureFlags);
			healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PostLoad(tooltipAnchor);
			upgradeUnitsButton.Bind(SquadronActionType.UpgradeUnits, TooltipUtils.ActionControlsWithUnit, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, DefaultHidingFailureFlags);
			upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PostLoad(tooltipAnchor);
			transferUnitsButton.Bind(SquadronActionType.TransferUnits, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, DefaultHidingFailureFlags);
			disbandUnitsButton.Bind(SquadronActionType.DisbandUnits, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, DefaultHidingFailureFlags);
			nuclearButton.Bind(SquadronActionType.LaunchNuclearStrike, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, NuclearOrMissileStrikeHidingFailureFlags);
			missileStrikeButton.Bind(SquadronActionType.LaunchMissileStrike, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, NuclearOrMissileStrikeHidingFailureFlags);
			airStrikeButton.Bind(SquadronActionType.LaunchAirStrike, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, PatrolOrAirStrikeHidingFailureFlags);
			patrolToggle.Bind(SquadronActionType.TogglePatrol, ActionItemTooltipAutoFill.All, SquadronActionFailureFlags.None, PatrolOrAirStrikeHidingFailureFlags);
		}

		/// <summary>
		/// Mirrors PostLoad step for step. The screen reference is dropped last, after every
		/// handler is detached.
		/// </summary>
		void IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.PreUnload()
		{
			healUnitsButton.LeftClick -= HealButton_LeftClick;
			upgradeUnitsButton.LeftClick -= UpgradeButton_LeftClick;
			transferUnitsButton.LeftClick -= TransferButton_LeftClick;
			disbandUnitsButton.LeftClick -= DisbandButton_LeftClick;
			nuclearButton.LeftClick -= NuclearButton_LeftClick;
			missileStrikeButton.LeftClick -= MissileButton_LeftClick;
			airStrikeButton.LeftClick -= AirStrikeButton_LeftClick;
			patrolToggle.Switch -= PatrolToggle_Switch;
			healUnitsButton.Unbind();
			healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PreUnload();
			upgradeUnitsButton.Unbind();
			upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PreUnload();
			transferUnitsButton.Unbind();
			disbandUnitsButton.Unbind();
			nuclearButton.Unbind();
			missileStrikeButton.Unbind();
			airStrikeButton.Unbind();
			patrolToggle.Unbind();
			militaryForceScreen = null;
		}

		/// <summary>
		/// No per-bind work; all wiring happens once in PostLoad.
		/// </summary>
		void IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.Bind()
		{
		}

		void IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.Unbind()
		{
		}

		/// <summary>
		/// Rebuilds the working arrays before any refresh, because the refresh methods and click
		/// handlers index them in step with selectedUnitInfos. For example, with 3 units selected
		/// and arrays of 16, both arrays shrink to 3 and are filled slot by slot.
		/// </summary>
		void IUnitActionsPanel<SquadronCursorSnapshot.Data, UnitInfo>.RefreshActions(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			int length = selectedUnitInfos.Length;
			// Array.Resize allocates a new array only when the length changes. With the same
			// count, the existing arrays are overwritten in place.
			if ((workingSelectedUnits?.Length ?? 0) != length)
			{
				Array.Resize(ref workingSelectedUnits, length);
				Array.Resize(ref workingSelectedUnitInfosIndex, length);
			}
			for (int i = 0; i < length; i++)
			{
				ref UnitInfo unitInfo = ref selectedUnitInfos.Data[i];
				workingSelectedUnits[i] = unitInfo.SimulationEntityGUID;
				workingSelectedUnitInfosIndex[i] = squadronData.IndexOfUnitInfo(unitInfo.SimulationEntityGUID);
			}
			InternalRefreshActions(squadronData, selectedUnitInfos);
		}

		/// <summary>
		/// Also called by the disband cancel and exception callbacks. They pass the screen's
		/// current selection but leave the working arrays as the last RefreshActions filled them.
		/// </summary>
		private void InternalRefreshActions(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			RefreshHealAction(ref squadronData.GetActionInfo(SquadronActionType.HealUnits), selectedUnitInfos);
			RefreshUpgradeAction(ref squadronData.GetActionInfo(SquadronActionType.UpgradeUnits), selectedUnitInfos);
			RefreshTransferUnitsAction(ref squadronData.GetActionInfo(SquadronActionType.TransferUnits));
			RefreshDisbandUnitsAction(ref squadronData.GetActionInfo(SquadronActionType.DisbandUnits));
			RefreshNuclearAction(ref squadronData.GetActionInfo(SquadronActionType.LaunchNuclearStrike), squadronData, selectedUnitInfos);
			RefreshMissileStrikeAction(ref squadronData.GetActionInfo(SquadronActionType.LaunchMissileStrike), squadronData, selectedUnitInfos);
			RefreshAirStrikeAction(ref squadronData.GetActionInfo(SquadronActionType.LaunchAirStrike), squadronData, selectedUnitInfos);
			RefreshPatrolUnitsAction(ref squadronData.GetActionInfo(SquadronActionType.TogglePatrol), squadronData, selectedUnitInfos);
		}

		private void RefreshTransferUnitsAction(ref SquadronActionInfo transferUnitsActionInfo)
		{
			// Each later setter runs only when UpdateVisibility returns true for these flags.
			if (transferUnitsButton.UpdateVisibility(transferUnitsActionInfo.FailureFlags))
			{
				// The activation appendix stays lit while the transfer cursor is current, so the
				// button reads as toggled on.
				bool state = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronTransferUnitsCursor;
				transferUnitsButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(state);
				transferUnitsButton.SetInteractive(transferUnitsActionInfo.IsValid);
				transferUnitsButton.SetFailures(transferUnitsActionInfo.FailureFlags);
			}
		}

		private void RefreshDisbandUnitsAction(ref SquadronActionInfo disbandUnitsActionInfo)
		{
			if (disbandUnitsButton.UpdateVisibility(disbandUnitsActionInfo.FailureFlags))
			{
				// A pending disband ticket disables the button even when the snapshot says the
				// action is valid.
				disbandUnitsButton.SetInteractive(disbandUnitsActionInfo.IsValid && disbandOrderTicket == null);
				disbandUnitsButton.SetFailures(disbandUnitsActionInfo.FailureFlags);
			}
		}

		/// <summary>
		/// Checks visibility twice: first with the snapshot's flags, then with the flags after
		/// ComputeSquadronHealActionInfos has filled healableUnits, the missing strategics, the
		/// cost and the flags by ref.
		/// </summary>
		private void RefreshHealAction(ref SquadronActionInfo healUnitsActionInfo, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			if (!healUnitsButton.UpdateVisibility(healUnitsActionInfo.FailureFlags))
			{
				return;
			}
			// The empire is taken from the squadron cursor snapshot; its money stock decides
			// whether the shown cost counts as affordable.
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)Snapshots.SquadronCursorSnapshot.PresentationData.EmpireIndex];
			FixedPoint actionCost = FixedPoint.Zero;
			SquadronActionFailureFlags squadronActionFailureFlags = healUnitsActionInfo.FailureFlags & ~HealAndUpgradeIgnoredFailureFlags;
			Utils.GameUtils.MilitaryForce.ComputeSquadronHealActionInfos(empireInfo.EmpireIndex, selectedUnitInfos, ref healableUnits, ref missingStrategicToHeal, ref squadronActionFailureFlags, ref actionCost);
			if (!healUnitsButton.UpdateVisibility(squadronActionFailureFlags))
			{
				return;
			}
			int length = missingStrategicToHeal.Length;
			// When any strategic resource is missing, the money appendix shows zero instead of the
			// cost. The tooltip still receives the real cost.
			bool state = length > 0;
			healUnitsButton.SetInteractive(squadronActionFailureFlags == SquadronActionFailureFlags.None);
			healUnitsButton.Appendix<ActionItem_MoneyCost>()?.Refresh(state ? FixedPoint.Zero : actionCost, empireInfo.MoneyStock >= actionCost);
			healUnitsButton.TooltipTarget.MoneyInstantCost = actionCost;
			healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.Refresh(missingStrategicToHeal);
			// The tooltip gets no resource array when nothing is missing, with the count set to 0
			// to match.
			healUnitsButton.TooltipTarget.ResourceAccessInfos = (state ? missingStrategicToHeal.Data : null);
			healUnitsButton.TooltipTarget.ResourceAccessInfosCount = length;
			// Only the InsufficientFund failure gets the formatted cost as a parameter.
			IFailureWorker<SquadronActionFailureFlags> failures = healUnitsButton.GenerateFailures(squadronActionFailureFlags).AppendParam(SquadronActionFailureFlags.InsufficientFund, Utils.FormatUtils.FormatCost(actionCost));
			healUnitsButton.SetFailures(failures);
		}

		/// <summary>
		/// Same two-pass flow as RefreshHealAction, using the upgrade compute call and lists. It
		/// then fills the tooltip's constructible, title and image from the upgrade shared by the
		/// selected units.
		/// </summary>
		private void RefreshUpgradeAction(ref SquadronActionInfo upgradeUnitsActionInfo, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			if (!upgradeUnitsButton.UpdateVisibility(upgradeUnitsActionInfo.FailureFlags))
			{
				return;
			}
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)Snapshots.SquadronCursorSnapshot.PresentationData.EmpireIndex];
			FixedPoint actionCost = FixedPoint.Zero;
			SquadronActionFailureFlags squadronActionFailureFlags = upgradeUnitsActionInfo.FailureFlags & ~HealAndUpgradeIgnoredFailureFlags;
			Utils.GameUtils.MilitaryForce.ComputeSquadronUpgradeActionInfos(empireInfo.EmpireIndex, selectedUnitInfos, ref upgradableUnits, ref missingStrategicToUpgrade, ref squadronActionFailureFlags, ref actionCost);
			if (!upgradeUnitsButton.UpdateVisibility(squadronActionFailureFlags))
			{
				return;
			}
			int length = missingStrategicToUpgrade.Length;
			bool state = length > 0;
			upgradeUnitsButton.SetInteractive(squadronActionFailureFlags == SquadronActionFailureFlags.None);
			upgradeUnitsButton.Appendix<ActionItem_MoneyCost>()?.Refresh(state ? FixedPoint.Zero : actionCost, empireInfo.MoneyStock >= actionCost);
			upgradeUnitsButton.TooltipTarget.MoneyInstantCost = actionCost;
			upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.Refresh(missingStrategicToUpgrade);
			upgradeUnitsButton.TooltipTarget.ResourceAccessInfos = (state ? missingStrategicToUpgrade.Data : null);
			upgradeUnitsButton.TooltipTarget.ResourceAccessInfosCount = length;
			IFailureWorker<SquadronActionFailureFlags> failures = upgradeUnitsButton.GenerateFailures(squadronActionFailureFlags).AppendParam(SquadronActionFailureFlags.InsufficientFund, Utils.FormatUtils.FormatCost(actionCost));
			upgradeUnitsButton.SetFailures(failures);
			StaticString sameUpgradeDefinitionNameFromUnits = Utils.GameUtils.MilitaryForce.GetSameUpgradeDefinitionNameFromUnits(selectedUnitInfos);
			ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(sameUpgradeDefinitionNameFromUnits);
			upgradeUnitsButton.TooltipTarget.ConstructibleDefinition = constructibleDefinition;
			ConstructibleUIMapper uIMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(sameUpgradeDefinitionNameFromUnits);
			// With a UI mapper for the shared upgrade, the title is its localized name inside the
			// upgrade format string. Without one, it falls back to the button's own mapper title,
			// which may be null.
			upgradeUnitsButton.TooltipTarget.Title = (uIMapper != null) ? Utils.TextUtils.Localize("%ArmyActionTypeUpgradeUnitsFormat", Utils.TextUtils.Localize(uIMapper.Title)) : upgradeUnitsButton.UIMapper?.Title;
			upgradeUnitsButton.TooltipTarget.Image = (uIMapper?.GetImage(Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.None);
		}

		/// <summary>
		/// Collects per-unit flags over every selected unit for the CanPatrol ability before
		/// deciding visibility.
		/// </summary>
		private void RefreshPatrolUnitsAction(ref SquadronActionInfo patrolUnitsActionInfo, SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			SquadronActionFailureFlags failureFlags = patrolUnitsActionInfo.FailureFlags;
			FillMultipleUnitsActionFailureFlags(squadronData, selectedUnitInfos, ref failureFlags, UnitTagAsAbility.CanPatrol);
			if (!patrolToggle.UpdateVisibility(failureFlags))
			{
				return;
			}
			// The toggle shows on only when every selected unit is in the Patrol state; a mix of
			// patrolling and idle units shows off.
			bool isPatrolActive = IsPatrolActive(squadronData);
			patrolToggle.SetInteractive(failureFlags == SquadronActionFailureFlags.None);
			patrolToggle.SetState(isPatrolActive);
			patrolToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isPatrolActive);
			patrolToggle.SetFailures(failureFlags);
		}

		/// <summary>
		/// Every selected unit must be able to air strike; flags from any unit are kept.
		/// </summary>
		private void RefreshAirStrikeAction(ref SquadronActionInfo airStrikeActionInfo, SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			SquadronActionFailureFlags failureFlags = airStrikeActionInfo.FailureFlags;
			FillMultipleUnitsActionFailureFlags(squadronData, selectedUnitInfos, ref failureFlags, UnitTagAsAbility.CanAirStrike);
			if (!airStrikeButton.UpdateVisibility(failureFlags))
			{
				return;
			}
			bool state = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronAirStrikeCursor;
			airStrikeButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(state);
			airStrikeButton.SetInteractive(failureFlags == SquadronActionFailureFlags.None);
			airStrikeButton.SetFailures(failureFlags);
		}

		/// <summary>
		/// Limited to a single unit, so the remaining-turns display reads only the first working
		/// slot.
		/// </summary>
		private void RefreshNuclearAction(ref SquadronActionInfo nuclearActionInfo, SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			SquadronActionFailureFlags failureFlags = nuclearActionInfo.FailureFlags;
			FillSingleUnitActionFailureFlags(squadronData, selectedUnitInfos, ref failureFlags, UnitTagAsAbility.CanLaunchNuclearStrike);
			if (!nuclearButton.UpdateVisibility(failureFlags))
			{
				return;
			}
			bool isValid = failureFlags == SquadronActionFailureFlags.None;
			nuclearButton.Appendix<ActionItem_Blink>()?.Refresh(isValid);
			// Returns -1 when that unit has no pending nuclear strike, which the duration appendix
			// receives unchanged.
			int nuclearStrikeRemainingTurns = GetNuclearStrikeRemainingTurns(workingSelectedUnits[0]);
			nuclearButton.Appendix<ActionItem_Duration>()?.Refresh(nuclearStrikeRemainingTurns);
			// The button reads as active while its targeting cursor is current or while a strike
			// already waits to trigger. A unit in PendingStrike state sets YetToTrigger.
			bool state = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronNuclearStrikeCursor || (failureFlags & SquadronActionFailureFlags.YetToTrigger) != 0;
			nuclearButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(state);
			nuclearButton.SetInteractive(isValid);
			nuclearButton.SetFailures(failureFlags);
		}

		/// <summary>
		/// Same as the nuclear refresh but checked across every selected unit, with no
		/// remaining-turns display.
		/// </summary>
		private void RefreshMissileStrikeAction(ref SquadronActionInfo missileStrikeActionInfo, SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			SquadronActionFailureFlags failureFlags = missileStrikeActionInfo.FailureFlags;
			FillMultipleUnitsActionFailureFlags(squadronData, selectedUnitInfos, ref failureFlags, UnitTagAsAbility.CanLaunchMissileStrike);
			if (!missileStrikeButton.UpdateVisibility(failureFlags))
			{
				return;
			}
			bool isValid = failureFlags == SquadronActionFailureFlags.None;
			missileStrikeButton.Appendix<ActionItem_Blink>()?.Refresh(isValid);
			bool state = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor || (failureFlags & SquadronActionFailureFlags.YetToTrigger) != 0;
			missileStrikeButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(state);
			missileStrikeButton.SetInteractive(isValid);
			missileStrikeButton.SetFailures(failureFlags);
		}

		/// <summary>
		/// Linear scan of the pending strikes for the first entry belonging to this unit. For
		/// example, a strike set to trigger on turn 12 with the current turn at 9 gives 3.
		/// </summary>
		private int GetNuclearStrikeRemainingTurns(SimulationEntityGUID nuclearUnitGUID)
		{
			NuclearStrikeSnapshot.Data presentationData = Snapshots.NuclearStrikeSnapshot.PresentationData;
			int length = presentationData.NuclearStrikes.Length;
			for (int i = 0; i < length; i++)
			{
				ref NuclearStrikeInfo nuclearStrike = ref presentationData.NuclearStrikes.Data[i];
				if (nuclearStrike.UnitGUID == nuclearUnitGUID)
				{
					return nuclearStrike.TurnToTrigger - Snapshots.GameSnapshot.PresentationData.CurrentTurn;
				}
			}
			return -1;
		}

		/// <summary>
		/// Loops over the index array filled by RefreshActions, not over the GUIDs. With no units
		/// selected the loop never runs and the result is true.
		/// </summary>
		private bool IsPatrolActive(SquadronCursorSnapshot.Data squadronData)
		{
			int selectedUnitCount = workingSelectedUnitInfosIndex?.Length ?? 0;
			for (int i = 0; i < selectedUnitCount; i++)
			{
				if (squadronData.UnitState[workingSelectedUnitInfosIndex[i]] != SquadronState.Patrol)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// With more than one unit selected, the action fails as single-unit only and no per-unit
		/// check runs. Otherwise only the first unit is checked.
		/// </summary>
		private void FillSingleUnitActionFailureFlags(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos, ref SquadronActionFailureFlags failureFlags, UnitTagAsAbility unitTagAsAbility)
		{
			if (selectedUnitInfos.Length > 1)
			{
				failureFlags |= SquadronActionFailureFlags.OnlyAvailableForSingleUnit;
			}
			else
			{
				FillUnitActionFailureFlags(squadronData, ref selectedUnitInfos.Data[0], workingSelectedUnitInfosIndex[0], ref failureFlags, unitTagAsAbility);
			}
		}

		/// <summary>
		/// Per-unit calls share one flags value, and each call clears NotEnoughTurn first, so it is
		/// collected separately here. Example: movement ratios 1, 0.5, 1. The second unit sets
		/// NotEnoughTurn, the third clears it, and notEnoughTurnFlags restores it at the end.
		/// </summary>
		private void FillMultipleUnitsActionFailureFlags(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> selectedUnitInfos, ref SquadronActionFailureFlags failureFlags, UnitTagAsAbility unitTagAsAbility)
		{
			int length = selectedUnitInfos.Length;
			SquadronActionFailureFlags notEnoughTurnFlags = SquadronActionFailureFlags.None;
			for (int i = 0; i < length; i++)
			{
				FillUnitActionFailureFlags(squadronData, ref selectedUnitInfos.Data[i], workingSelectedUnitInfosIndex[i], ref failureFlags, unitTagAsAbility);
				notEnoughTurnFlags |= failureFlags & SquadronActionFailureFlags.NotEnoughTurn;
			}
			failureFlags |= notEnoughTurnFlags;
		}

		private void FillUnitActionFailureFlags(SquadronCursorSnapshot.Data squadronData, ref UnitInfo unitInfo, int unitInfoIndex, ref SquadronActionFailureFlags failureFlags, UnitTagAsAbility unitTagAsAbility)
		{
			// NotEnoughTurn is cleared before each unit is checked, so the flag reflects only this
			// unit; FillMultipleUnitsActionFailureFlags gathers it over every unit. Other flags set
			// by earlier units stay set, because they are only ever OR-ed in here.
			failureFlags &= ~SquadronActionFailureFlags.NotEnoughTurn;
			// A pending strike ends the check: the unit's movement and abilities are not examined.
			if (squadronData.UnitState[unitInfoIndex] == SquadronState.PendingStrike)
			{
				failureFlags |= SquadronActionFailureFlags.YetToTrigger;
				return;
			}
			// A unit with less than a full movement ratio, such as 0.5, fails on turns and skips
			// the ability lookup.
			if (unitInfo.MovementRatio < FixedPoint.One)
			{
				failureFlags |= SquadronActionFailureFlags.NotEnoughTurn;
				return;
			}
			UnitDefinition unitDefinition = Utils.GameUtils.MilitaryForce.GetUnitDefinition(unitInfo.UnitDefinitionName);
			// A definition with no ability table counts as lacking every ability. Otherwise the
			// table is indexed by the ability's integer value.
			if (unitDefinition.TagAsAbilities == null || !unitDefinition.TagAsAbilities[(int)unitTagAsAbility])
			{
				failureFlags |= SquadronActionFailureFlags.RequireAppropriateUnitFlavour;
			}
		}

		/// <summary>
		/// Posts a tracked disband order and keeps its ticket, disables the button at once, and
		/// clears the cursor's unit selection without resetting the cursor state. The return value
		/// is always true.
		/// </summary>
		private bool StartSendingDisbandOrder(SimulationEntityGUID[] unitGUIDs)
		{
			OrderDisbandUnits order = new OrderDisbandUnits(Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID, unitGUIDs);
			disbandOrderTicket = SandboxManager.PostAndTrackOrder(order);
			// All three callbacks clear the ticket; cancel and exception also refresh the actions
			// so the button can become interactive again.
			disbandOrderTicket.UponCompletion(OrderDisbandArmy_UponCompletion).UponCancel(OrderDisbandArmy_UponCancel).UponException(OrderDisbandArmy_UponException);
			disbandUnitsButton.SetInteractive(false);
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSquadronCursor baseSquadronCursor)
			{
				baseSquadronCursor.UnselectAll(SquadronCursorSnapshot.ActivationFlags.DoNotResetState, true);
			}
			return true;
		}

		private void HealButton_LeftClick()
		{
			// Sends only the units the last refresh judged healable, which can be fewer than the
			// selection.
			OrderHealUnits order = new OrderHealUnits
			{
				EntityGUID = Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID,
				UnitGUIDs = healableUnits.ToArray()
			};
			SandboxManager.PostOrder(order);
		}

		private void PatrolToggle_Switch(bool state)
		{
			// Hands workingSelectedUnits itself to the order, so a later refresh with the same
			// selection count rewrites that array's contents.
			OrderToggleUnitsPatrol order = new OrderToggleUnitsPatrol
			{
				SquadronGUID = Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID,
				UnitGUIDs = workingSelectedUnits,
				ToggleState = state
			};
			SandboxManager.PostOrder(order);
			// Disabled until a later refresh recomputes it.
			patrolToggle.SetInteractive(false);
		}

		private void UpgradeButton_LeftClick()
		{
			// Both arrays are sized from upgradableUnits so each GUID shares its index with its
			// upgrade name.
			OrderUpgradeUnits orderUpgradeUnits = new OrderUpgradeUnits
			{
				EntityGUID = Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID,
				UnitGUIDs = new SimulationEntityGUID[upgradableUnits.Count],
				UpgradeNames = new StaticString[upgradableUnits.Count]
			};
			for (int i = 0; i < upgradableUnits.Count; i++)
			{
				KeyValuePair<SimulationEntityGUID, StaticString> upgradableUnit = upgradableUnits[i];
				orderUpgradeUnits.UnitGUIDs[i] = upgradableUnit.Key;
				orderUpgradeUnits.UpgradeNames[i] = upgradableUnit.Value;
			}
			SandboxManager.PostOrder(orderUpgradeUnits);
		}

		/// <summary>
		/// Does nothing unless a squadron cursor is current. A click while the transfer cursor is
		/// already current calls Back on it instead of reopening it.
		/// </summary>
		private void TransferButton_LeftClick()
		{
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor))
			{
				return;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronTransferUnitsCursor squadronTransferUnitsCursor)
			{
				squadronTransferUnitsCursor.Back();
				return;
			}
			// The GUID array and its length are passed together; the length comes from the array
			// itself.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSquadronTransferUnitsCursor(squadronCursor.EntityGUID, workingSelectedUnits, workingSelectedUnits?.Length ?? 0);
			UserInstructionWindow.ShowForCursor("%UserInstructionTransferTitle");
		}

		/// <summary>
		/// In god mode the order is sent at once with no confirmation.
		/// </summary>
		private void DisbandButton_LeftClick()
		{
			if (Presentation.GodMode.Enabled)
			{
				StartSendingDisbandOrder(workingSelectedUnits);
				return;
			}
			// The title is localized with the number of selected units. The Ok callback reads
			// workingSelectedUnits when Ok is pressed, so a refresh while the box is open changes
			// which units are sent.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = Utils.TextUtils.Localize("%UnitActionDisbandMessageBoxTitle", workingSelectedUnits.Length),
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, () => StartSendingDisbandOrder(workingSelectedUnits), false)
				}
			});
		}

		/// <summary>
		/// Toggles the nuclear targeting cursor. Only the first selected unit is passed, in step
		/// with the single-unit check in RefreshNuclearAction.
		/// </summary>
		private void NuclearButton_LeftClick()
		{
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSquadronCursor baseSquadronCursor))
			{
				return;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronNuclearStrikeCursor squadronNuclearStrikeCursor)
			{
				squadronNuclearStrikeCursor.Back();
			}
			else
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSquadronNuclearStrikeCursor(baseSquadronCursor.EntityGUID, workingSelectedUnits[0]);
			}
		}

		/// <summary>
		/// Toggles the missile targeting cursor for every selected unit; a squadron cursor must be
		/// current.
		/// </summary>
		private void MissileButton_LeftClick()
		{
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor))
			{
				return;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor squadronMissileStrikeCursor)
			{
				squadronMissileStrikeCursor.Back();
				return;
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSquadronMissileStrikeCursor(squadronCursor.EntityGUID, workingSelectedUnits, workingSelectedUnits?.Length ?? 0);
		}

		/// <summary>
		/// Same toggle pattern as the missile handler, plus an on-screen instruction when entering
		/// the air strike cursor.
		/// </summary>
		private void AirStrikeButton_LeftClick()
		{
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSquadronCursor squadronCursor))
			{
				return;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SquadronAirStrikeCursor squadronAirStrikeCursor)
			{
				squadronAirStrikeCursor.Back();
				return;
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSquadronAirStrikeCursor(squadronCursor.EntityGUID, workingSelectedUnits, workingSelectedUnits?.Length ?? 0);
			UserInstructionWindow.ShowForCursor("%UserInstructionAirStrikeTitle");
		}

		/// <summary>
		/// Only clears the ticket; no refresh is run here.
		/// </summary>
		private void OrderDisbandArmy_UponCompletion()
		{
			disbandOrderTicket = null;
		}

		/// <summary>
		/// Needs militaryForceScreen, which is set only between PostLoad and PreUnload.
		/// </summary>
		private void OrderDisbandArmy_UponCancel()
		{
			disbandOrderTicket = null;
			InternalRefreshActions(Snapshots.SquadronCursorSnapshot.PresentationData, militaryForceScreen.SelectedUnitInfos);
		}

		/// <summary>
		/// Logs the exception before clearing the ticket and refreshing the actions.
		/// </summary>
		private void OrderDisbandArmy_UponException(Exception e)
		{
			Diagnostics.LogException(e);
			disbandOrderTicket = null;
			InternalRefreshActions(Snapshots.SquadronCursorSnapshot.PresentationData, militaryForceScreen.SelectedUnitInfos);
		}
	}
}
