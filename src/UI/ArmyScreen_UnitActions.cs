/*
 * Drives an army panel's six unit-action buttons (heal, upgrade, transfer, disband, found city
 * with settler, bombard) from the army cursor snapshot. PostLoad subscribes each button's click
 * handler and binds it to an action type with the failure flags given at binding, and PreUnload
 * reverses both. RefreshActions copies the selected units' GUIDs into a reused array, then one
 * Refresh method per button sets its visibility, interactivity, costs and failure tooltip. Clicks
 * either post sandbox orders built from lists the latest refresh filled, or toggle a dedicated
 * presentation cursor. Disband keeps its order ticket so the button stays disabled until that
 * order completes, is cancelled or throws.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ArmyScreen_UnitActions : UIComponent, IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>
	{
		#region Data

		/// <summary>
		/// Base set that every other flag set here extends with OR; it is also passed unchanged to
		/// Bind for the heal button.
		/// </summary>
		private static readonly ArmyActionFailureFlags DefaultHidingFailureFlags = (ArmyActionFailureFlags)(ArmyActionFailureFlags_Part1)0x800002L;

		/// <summary>
		/// Adds the same bit that RefreshFoundCityWithSettlerAction sets when no settler is found
		/// among the cursor's units, so that outcome is among the flags bound for this button.
		/// </summary>
		private static readonly ArmyActionFailureFlags FoundCityWithSettlerHidingFailureFlags = DefaultHidingFailureFlags
			| (ArmyActionFailureFlags_Part1)0x200000000000L;

		/// <summary>
		/// Upgrade, transfer and disband sets all hold the same value; each is kept as a separate
		/// field per button.
		/// </summary>
		private static readonly ArmyActionFailureFlags UpgradeUnitsHidingFailureFlags = DefaultHidingFailureFlags
			| (ArmyActionFailureFlags_Part1)0x400L;

		private static readonly ArmyActionFailureFlags TransferFailureFlags = DefaultHidingFailureFlags
			| (ArmyActionFailureFlags_Part1)0x400L;

		private static readonly ArmyActionFailureFlags DisbandFailureFlags = DefaultHidingFailureFlags
			| (ArmyActionFailureFlags_Part1)0x400L;

		/// <summary>
		/// Holds the same value as FoundCityWithSettlerHidingFailureFlags.
		/// </summary>
		private static readonly ArmyActionFailureFlags BombardUnitsHidingFailureFlags = DefaultHidingFailureFlags
			| (ArmyActionFailureFlags_Part1)0x200000000000L;

		/// <summary>
		/// Cleared from the snapshot's heal and upgrade flags before the military-force helpers
		/// recompute them, so these bits reach the buttons only if the helpers set them again.
		/// </summary>
		private static readonly ArmyActionFailureFlags HealAndUpgradeIgnoredFailureFlags = (ArmyActionFailureFlags)(ArmyActionFailureFlags_Part1)0xC0000018L;

		/// <summary>
		/// Filled by ComputeArmyHealActionInfos on each heal refresh and reused;
		/// HealButton_LeftClick copies it into the order.
		/// </summary>
		private List<SimulationEntityGUID> healableUnits = new List<SimulationEntityGUID>();
		private ListOfStruct<ResourceAccessInfo> missingStrategicToHeal = new ListOfStruct<ResourceAccessInfo>();
		/// <summary>
		/// Unit GUID paired with its upgrade name, filled on each upgrade refresh;
		/// UpgradeButton_LeftClick splits the pairs into two index-aligned arrays.
		/// </summary>
		private List<KeyValuePair<SimulationEntityGUID, StaticString>> upgradableUnits = new List<KeyValuePair<SimulationEntityGUID, StaticString>>();
		private ListOfStruct<ResourceAccessInfo> missingStrategicToUpgrade = new ListOfStruct<ResourceAccessInfo>();

		private IMilitaryForceScreen militaryForceScreen = null;

		/// <summary>
		/// Non-null while a disband order is in flight; RefreshDisbandUnitsAction keeps the button
		/// non-interactive until a completion, cancel or exception callback clears it.
		/// </summary>
		private PostOrderTicket disbandOrderTicket = null;

		[SerializeField]
		private ArmyActionItem_Button healUnitsButton = null;

		[SerializeField]
		private ArmyActionItem_Button upgradeUnitsButton = null;

		[SerializeField]
		private ArmyActionItem_Button transferUnitsButton = null;

		[SerializeField]
		private ArmyActionItem_Button disbandUnitsButton = null;

		[SerializeField]
		private ArmyActionItem_Button foundCityWithSettlerButton = null;

		[SerializeField]
		private ArmyActionItem_Button bombardmentButton = null;

		/// <summary>
		/// Starts with 16 slots, but RefreshActions resizes it to the exact selection count, so
		/// after the first refresh its Length is the number of selected units.
		/// </summary>
		private SimulationEntityGUID[] workingSelectedUnits = new SimulationEntityGUID[16];

		/// <summary>
		/// Built once in PostLoad: Cancel, then Ok. The Ok lambda reads the workingSelectedUnits
		/// field when clicked, so it sends the array current at that time even after Array.Resize
		/// has replaced it.
		/// </summary>
		private MessageBoxButton.Data[] disbandMessageBoxData = null;
		#endregion

		
		#region Mercury UIComponent Methods
		UITransform IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.UITransform
		{
			get { return this.UITransform; }
		}

		/// <summary>
		/// Stores the screen used later by the disband cancel and exception callbacks, hooks click
		/// handlers, and binds each button to its action type with the hiding flags declared above.
		/// </summary>
		void IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.PostLoad(IMilitaryForceScreen militaryForceScreen, Cyrotor.UI.UITransform tooltipAnchor)
		{
			this.militaryForceScreen = militaryForceScreen;

			this.healUnitsButton.LeftClick += HealButton_LeftClick;
			this.upgradeUnitsButton.LeftClick += UpgradeButton_LeftClick;
			this.transferUnitsButton.LeftClick += TransferButton_LeftClick;
			this.disbandUnitsButton.LeftClick += DisbandButton_LeftClick;
			this.foundCityWithSettlerButton.LeftClick += FoundCityWithSettlerButton_LeftClick;
			this.bombardmentButton.LeftClick += BombardmentButton_LeftClick;

			// Heal and upgrade get extra tooltip controls and a missing-strategics appendix, which
			// is loaded with the shared tooltip anchor; the other four buttons bind without them.
			this.healUnitsButton.Bind(ArmyActionType.Heal, TooltipUtils.ActionControlsWithCosts, ActionItemTooltipAutoFill.All, default, DefaultHidingFailureFlags);
			this.healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PostLoad(tooltipAnchor);

			this.upgradeUnitsButton.Bind(ArmyActionType.Upgrade, TooltipUtils.ActionControlsWithUnit, ActionItemTooltipAutoFill.All, default, UpgradeUnitsHidingFailureFlags);
			this.upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PostLoad(tooltipAnchor);

			this.transferUnitsButton.Bind(ArmyActionType.Transfer, ActionItemTooltipAutoFill.All, default, TransferFailureFlags);

			this.disbandUnitsButton.Bind(ArmyActionType.Disband, ActionItemTooltipAutoFill.All, default, DisbandFailureFlags);

			this.foundCityWithSettlerButton.Bind(ArmyActionType.FoundCityWithSettler, ActionItemTooltipAutoFill.All, default, FoundCityWithSettlerHidingFailureFlags);

			this.bombardmentButton.Bind(ArmyActionType.BombardUnits, ActionItemTooltipAutoFill.All, default, BombardUnitsHidingFailureFlags);

			this.disbandMessageBoxData = new MessageBoxButton.Data[] 
			{
				new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
				new MessageBoxButton.Data(MessageBox.Choice.Ok, () => StartSendingDisbandOrder(workingSelectedUnits), false)
			};
		}

		/// <summary>
		/// Undoes PostLoad: unsubscribes handlers, unloads the strategics appendices, unbinds every
		/// button and drops the screen reference.
		/// </summary>
		void IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.PreUnload()
		{
			this.disbandMessageBoxData = null;

			this.healUnitsButton.LeftClick -= HealButton_LeftClick;
			this.healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PreUnload();

			this.upgradeUnitsButton.LeftClick -= UpgradeButton_LeftClick;
			this.upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.PreUnload();

			this.transferUnitsButton.LeftClick -= TransferButton_LeftClick;

			this.disbandUnitsButton.LeftClick -= DisbandButton_LeftClick;

			this.foundCityWithSettlerButton.LeftClick -= FoundCityWithSettlerButton_LeftClick;

			this.bombardmentButton.LeftClick -= BombardmentButton_LeftClick;

			this.healUnitsButton.Unbind();
			this.upgradeUnitsButton.Unbind();
			this.transferUnitsButton.Unbind();
			this.disbandUnitsButton.Unbind();
			this.foundCityWithSettlerButton.Unbind();
			this.bombardmentButton.Unbind();

			this.militaryForceScreen = null;
		}

		/// <summary>
		/// Empty because button binding already happens in PostLoad and is undone in PreUnload.
		/// </summary>
		void IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.Bind()
		{ }

		void IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.Unbind()
		{ }

		/// <summary>
		/// Caches the selected GUIDs for the click handlers, then refreshes every button.
		/// </summary>
		void IUnitActionsPanel<ArmyCursorSnapshot.Data, UnitInfo>.RefreshActions(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			int length = selectedUnitInfos.Length;
			// Resizes only when the count changes; for example, a first refresh with 3 selected
			// units shrinks the array from 16 to 3, and a later refresh with 3 units reuses it.
			if ((this.workingSelectedUnits?.Length ?? 0) != length)
			{
				Array.Resize(ref this.workingSelectedUnits, length);
			}
			for (int i = 0; i < length; i++)
			{
				// Taken by ref to read the GUID without copying the UnitInfo struct.
				ref UnitInfo selectedUnitInfo = ref selectedUnitInfos.Data[i];
				this.workingSelectedUnits[i] = selectedUnitInfo.SimulationEntityGUID;
			}

			this.InternalRefreshActions(armyData, selectedUnitInfos);
		}

		/// <summary>
		/// Each button reads its own ArmyActionInfo by ref from the same snapshot data; only heal
		/// and upgrade also need the selected unit infos to compute per-unit costs.
		/// </summary>
		private void InternalRefreshActions(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			this.RefreshHealUnitsAction(ref armyData.GetActionInfo(ArmyActionType.Heal), selectedUnitInfos);
			this.RefreshUpgradeUnitsAction(ref armyData.GetActionInfo(ArmyActionType.Upgrade), selectedUnitInfos);
			this.RefreshTransferUnitsAction(ref armyData.GetActionInfo(ArmyActionType.Transfer));
			this.RefreshDisbandUnitsAction(ref armyData.GetActionInfo(ArmyActionType.Disband));
			this.RefreshFoundCityWithSettlerAction(ref armyData.GetActionInfo(ArmyActionType.FoundCityWithSettler));
			this.RefreshBombardAction(ref armyData.GetActionInfo(ArmyActionType.BombardUnits));
		}

		/// <summary>
		/// Runs visibility twice: first on the raw snapshot flags, so a hidden button skips the
		/// cost computation, then on flags the heal helper has recomputed for the selected units.
		/// </summary>
		private void RefreshHealUnitsAction(ref ArmyActionInfo healUnitsActionInfo, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			if (this.healUnitsButton.UpdateVisibility(healUnitsActionInfo.ArmyAction, healUnitsActionInfo.FailureFlags, ref healUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}

			// The local empire is looked up by the cursor snapshot's empire index and supplies the
			// money stock compared against the cost below.
			ref EmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots.ArmyCursorSnapshot.PresentationData.EmpireIndex];
			FixedPoint healCostForSelectedUnits = default;
			ArmyActionFailureFlags failureFlags = healUnitsActionInfo.FailureFlags & ~HealAndUpgradeIgnoredFailureFlags;
			// Fills healableUnits, missingStrategicToHeal and the total cost, and may add flags to
			// failureFlags.
			GameUtils.MilitaryForce.ComputeArmyHealActionInfos(localEmpireInfo.EmpireIndex, selectedUnitInfos, ref this.healableUnits, ref this.missingStrategicToHeal,
				ref failureFlags, ref healCostForSelectedUnits);

			if (this.healUnitsButton.UpdateVisibility(healUnitsActionInfo.ArmyAction, failureFlags, ref healUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}

			// Interactive only when no failure bit remains after the recomputation.
			this.healUnitsButton.SetInteractive(failureFlags == ArmyActionFailureFlags.None);
			int stratlogicToHealCount = this.missingStrategicToHeal.Length;
			bool hasMissingStrategics = stratlogicToHealCount > 0;
			// Shows a zero money cost while any strategic resource is missing; the second argument
			// is whether the money stock covers the cost.
			this.healUnitsButton.Appendix<ActionItem_MoneyCost>()?.Refresh(hasMissingStrategics ? FixedPoint.Zero : healCostForSelectedUnits, localEmpireInfo.MoneyStock >= healCostForSelectedUnits);
			this.healUnitsButton.TooltipTarget.MoneyInstantCost = healCostForSelectedUnits;
			this.healUnitsButton.Appendix<ActionItem_MissingStrategics>()?.Refresh(this.missingStrategicToHeal);
			// Assigns the list's Data array itself, not a copy, and null when nothing is missing;
			// the count is still set, to 0 in that case.
			this.healUnitsButton.TooltipTarget.ResourceAccessInfos = hasMissingStrategics ? this.missingStrategicToHeal.Data : null;
			this.healUnitsButton.TooltipTarget.ResourceAccessInfosCount = stratlogicToHealCount;
			// Builds the failure text from the first flag part with unlock info, fills a cost
			// parameter with the formatted heal cost, then appends failures from the second part.
			IFailureWorker failureWorker = ((IFailureWorker)this.healUnitsButton.GenerateFailures(failureFlags.FirstFailureFlags, ref healUnitsActionInfo.ActionUnlockInfo)
				.AppendParam((ArmyActionFailureFlags_Part1)0x8L, FormatUtils.FormatCost(healCostForSelectedUnits)))
				.GenerateFailures(failureFlags.SecondFailureFlags);
			this.healUnitsButton.SetFailures(failureWorker);
		}

		/// <summary>
		/// Same two-pass visibility, cost and failure handling as heal, plus a tooltip title, image
		/// and definition for the upgrade target.
		/// </summary>
		private void RefreshUpgradeUnitsAction(ref ArmyActionInfo upgradeUnitsActionInfo, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			if (this.upgradeUnitsButton.UpdateVisibility(upgradeUnitsActionInfo.ArmyAction, upgradeUnitsActionInfo.FailureFlags, ref upgradeUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}
			ref EmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots.ArmyCursorSnapshot.PresentationData.EmpireIndex];
			FixedPoint upgradeCostForSelectedUnits = default;
			ArmyActionFailureFlags failureFlags = upgradeUnitsActionInfo.FailureFlags & ~HealAndUpgradeIgnoredFailureFlags;
			// Fills upgradableUnits with GUID and upgrade-name pairs and the missing strategics,
			// and may add flags to failureFlags.
			GameUtils.MilitaryForce.ComputeArmyUpgradeActionInfos(localEmpireInfo.EmpireIndex, selectedUnitInfos, ref this.upgradableUnits, ref this.missingStrategicToUpgrade,
				ref failureFlags, ref upgradeCostForSelectedUnits);

			if (this.upgradeUnitsButton.UpdateVisibility(upgradeUnitsActionInfo.ArmyAction, failureFlags, ref upgradeUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}

			int stratlogicToUpgradeCount = this.missingStrategicToUpgrade.Length;
			bool hasMissingStrategics = stratlogicToUpgradeCount > 0;
			this.upgradeUnitsButton.SetInteractive(failureFlags == ArmyActionFailureFlags.None);
			this.upgradeUnitsButton.Appendix<ActionItem_MoneyCost>()?.Refresh(hasMissingStrategics ? FixedPoint.Zero : upgradeCostForSelectedUnits, localEmpireInfo.MoneyStock >= upgradeCostForSelectedUnits);
			this.upgradeUnitsButton.TooltipTarget.MoneyInstantCost = upgradeCostForSelectedUnits;
			this.upgradeUnitsButton.Appendix<ActionItem_MissingStrategics>()?.Refresh(this.missingStrategicToUpgrade);
			this.upgradeUnitsButton.TooltipTarget.ResourceAccessInfos = hasMissingStrategics ? this.missingStrategicToUpgrade.Data : null;
			this.upgradeUnitsButton.TooltipTarget.ResourceAccessInfosCount = stratlogicToUpgradeCount;
			IFailureWorker failureWorker = ((IFailureWorker)this.upgradeUnitsButton.GenerateFailures(failureFlags.FirstFailureFlags, ref upgradeUnitsActionInfo.ActionUnlockInfo)
				.AppendParam((ArmyActionFailureFlags_Part1)0x8L, FormatUtils.FormatCost(upgradeCostForSelectedUnits)))
				.GenerateFailures(failureFlags.SecondFailureFlags);
			this.upgradeUnitsButton.SetFailures(failureWorker);

			// Null or empty name leads to the generic title and no image.
			StaticString upgradeDefinitionName = GameUtils.MilitaryForce.GetSameUpgradeDefinitionNameFromUnits(selectedUnitInfos);
			if (StaticString.IsNullOrEmpty(upgradeDefinitionName))
			{
				// Falls back to the button's own mapper title, or an empty string when it has no
				// mapper.
				this.upgradeUnitsButton.TooltipTarget.Title = this.upgradeUnitsButton.UIMapper?.Title ?? string.Empty;
				this.upgradeUnitsButton.TooltipTarget.Image = UITexture.None;
				this.upgradeUnitsButton.TooltipTarget.ConstructibleDefinition = null;
			}
			else
			{
				ConstructibleDefinition definition = GameUtils.GetConstructibleDefinition(upgradeDefinitionName);
				this.upgradeUnitsButton.TooltipTarget.ConstructibleDefinition = definition;
				ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(upgradeDefinitionName);
				// Wraps the localized upgrade title in the upgrade format string; without a UI
				// mapper for that definition the button's own title is used.
				this.upgradeUnitsButton.TooltipTarget.Title = (uiMapper != null) ? TextUtils.Localize("%ArmyActionTypeUpgradeUnitsFormat", TextUtils.Localize(uiMapper.Title, false), false) : this.upgradeUnitsButton.UIMapper?.Title;
				this.upgradeUnitsButton.TooltipTarget.Image = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.None;
			}
		}

		private void RefreshTransferUnitsAction(ref ArmyActionInfo transferUnitsActionInfo)
		{
			if (this.transferUnitsButton.UpdateVisibility(transferUnitsActionInfo.ArmyAction, transferUnitsActionInfo.FailureFlags, ref transferUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}
			// The activation appendix shows the button as active while the transfer cursor is
			// current.
			bool isActive = Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyTransferUnitsCursor;
			this.transferUnitsButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isActive);
			this.transferUnitsButton.SetInteractive(transferUnitsActionInfo.IsValid);
			// Transfer, disband and bombard pass the snapshot flags unchanged, unlike heal,
			// upgrade and found city.
			this.transferUnitsButton.SetFailures(ref transferUnitsActionInfo.FailureFlags, ref transferUnitsActionInfo.ActionUnlockInfo);
		}

		private void RefreshDisbandUnitsAction(ref ArmyActionInfo disbandUnitsActionInfo)
		{
			if (this.disbandUnitsButton.UpdateVisibility(disbandUnitsActionInfo.ArmyAction, disbandUnitsActionInfo.FailureFlags, ref disbandUnitsActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}
			// Disabled while a disband ticket is pending even if the action is valid.
			this.disbandUnitsButton.SetInteractive(disbandUnitsActionInfo.IsValid && this.disbandOrderTicket == null);
			this.disbandUnitsButton.SetFailures(ref disbandUnitsActionInfo.FailureFlags, ref disbandUnitsActionInfo.ActionUnlockInfo);
		}

		/// <summary>
		/// Visibility here depends on whether the current cursor finds a settler among its units,
		/// so that search runs before UpdateVisibility.
		/// </summary>
		private void RefreshFoundCityWithSettlerAction(ref ArmyActionInfo foundCityWithSettlerActionInfo)
		{
			SettlementStartingPackageDefinition startingPackageDefinition = null;
			ArmyActionFailureFlags actionFailureFlags = foundCityWithSettlerActionInfo.FailureFlags;
			int settlerUnitInfoIndex = -1;
			if ((Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor).TryFindAnySettlerUnitInfoIndex(out settlerUnitInfoIndex))
			{
				ref UnitInfo settlerUnitInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[settlerUnitInfoIndex];
				// startingPackageDefinition stays null when the unit's definition is not a
				// SettlerUnitDefinition; the tooltip then gets null.
				if (GameUtils.TryGetConstructibleDefinition<SettlerUnitDefinition>(settlerUnitInfo.UnitDefinitionName, out var settlerUnitDefinition))
				{
					startingPackageDefinition = settlerUnitDefinition.SettlerStartingPack.GetDatatableElement<SettlementStartingPackageDefinition>();
				}
			}
			else
			{
				// No settler found: adds a failure bit to a local copy of the flags, so the
				// snapshot's own flags are not changed.
				actionFailureFlags |= (ArmyActionFailureFlags_Part1)0x200000000000L;
			}

			if (this.foundCityWithSettlerButton.UpdateVisibility(foundCityWithSettlerActionInfo.ArmyAction, actionFailureFlags, ref foundCityWithSettlerActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}
			bool isActive = false;
			// Active only for the two advanced-city settle types, the same types
			// FoundCityWithSettlerButton_LeftClick toggles off.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementPlacementCursor settlementPlacementCursor)
			{
				SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
				isActive = (settleType == SettlementPlacementCursor.SettleType.AdvancedCity || settleType == SettlementPlacementCursor.SettleType.AdvancedCity_Selection);
			}
			this.foundCityWithSettlerButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isActive);
			// Uses the local flags, so a missing settler also makes the button non-interactive.
			this.foundCityWithSettlerButton.SetInteractive(actionFailureFlags == ArmyActionFailureFlags.None);
			this.foundCityWithSettlerButton.TooltipTarget.SettlementStartingPackageDefinition = startingPackageDefinition;
			this.foundCityWithSettlerButton.SetFailures(ref actionFailureFlags, ref foundCityWithSettlerActionInfo.ActionUnlockInfo);
		}

		private void RefreshBombardAction(ref ArmyActionInfo bombardActionInfo)
		{
			if (this.bombardmentButton.UpdateVisibility(bombardActionInfo.ArmyAction, bombardActionInfo.FailureFlags, ref bombardActionInfo.ActionUnlockInfo) == false)
			{
				return;
			}
			bool isActive = Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyBombardCursor;
			this.bombardmentButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isActive);
			this.bombardmentButton.SetInteractive(bombardActionInfo.IsValid);
			this.bombardmentButton.SetFailures(ref bombardActionInfo.FailureFlags, ref bombardActionInfo.ActionUnlockInfo);
		}

		/// <summary>
		/// Called from the confirmation Ok button or directly in god mode; returns false without
		/// posting when the current cursor is not an army cursor.
		/// </summary>
		private bool StartSendingDisbandOrder(SimulationEntityGUID[] unitGUIDs)
		{
			if ((Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor movementCursor) == false)
			{
				return false;
			}
			// The cursor's selection is cleared before the disband order is posted.
			movementCursor.UnselectAll(true);
			OrderDisbandUnits orderDisband = new OrderDisbandUnits(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, unitGUIDs);
			// Keeps the ticket so the callbacks below can clear it and RefreshDisbandUnitsAction
			// can block new clicks meanwhile.
			this.disbandOrderTicket = SandboxManager.PostAndTrackOrder(orderDisband);
			this.disbandOrderTicket.UponCompletion(OrderDisbandArmy_UponCompletion).UponCancel(OrderDisbandArmy_UponCancel).UponException(OrderDisbandArmy_UponException);

			// Disabled at once rather than waiting for the next refresh to see the ticket.
			this.disbandUnitsButton.SetInteractive(false);
			return true;
		}
		#endregion

		#region Callbacks
		private void HealButton_LeftClick()
		{
			// Sends only the units the last heal refresh found healable, copied so later refreshes
			// do not change the posted order.
			SandboxManager.PostOrder(new OrderHealUnits
			{
				EntityGUID = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID,
				UnitGUIDs = healableUnits.ToArray()
			});
		}

		private void UpgradeButton_LeftClick()
		{
			OrderUpgradeUnits orderUpgradeUnits = new OrderUpgradeUnits
			{
				EntityGUID = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID,
				UnitGUIDs = new SimulationEntityGUID[upgradableUnits.Count],
				UpgradeNames = new StaticString[upgradableUnits.Count]
			};
			// Index i of UnitGUIDs and UpgradeNames comes from the same pair, so each unit stays
			// with its upgrade name.
			for (int i = 0; i < upgradableUnits.Count; i++) 
			{
				var pair = upgradableUnits[i];
				orderUpgradeUnits.UnitGUIDs[i] = pair.Key;
				orderUpgradeUnits.UpgradeNames[i] = pair.Value;
			}
			SandboxManager.PostOrder(orderUpgradeUnits);
		}

		/// <summary>
		/// Toggles the transfer cursor: a second click while it is current goes back, otherwise it
		/// opens with the cached selection and shows input instructions.
		/// </summary>
		private void TransferButton_LeftClick()
		{
			if ((Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor movementCursor) == false)
			{
				return;
			}
			if (movementCursor is ArmyTransferUnitsCursor armyTransferUnitsCursor)
			{
				armyTransferUnitsCursor.Back();
			}
			else
			{
				// Passes the cached selection array and its length, which RefreshActions keeps
				// equal to the selection count.
				Presentation.Presentation.PresentationCursorController.ChangeToArmyTransferUnitsCursor(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, this.workingSelectedUnits, this.workingSelectedUnits?.Length ?? 0);
				UserInstructionWindow.ShowForCursor("%UserInstructionTransferTitle", (string[])null, new UserInstructionWindow.SymbolGetter[] { InputUtils.GetActivateOrSelectSymbol, InputUtils.GetCancelOrExitSymbol });
			}
		}

		private void DisbandButton_LeftClick()
		{
			// God mode skips the confirmation box and disbands at once.
			if (GodMode.Enabled)
			{
				this.StartSendingDisbandOrder(this.workingSelectedUnits);
				return;
			}
			// The title receives the number of units to disband as a float argument; for example,
			// 3 selected units give 3.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
			{
				Title = TextUtils.Localize("%UnitActionDisbandMessageBoxTitle", (float)this.workingSelectedUnits.Length, false),
				Buttons = this.disbandMessageBoxData,
			});
		}

		private void FoundCityWithSettlerButton_LeftClick()
		{
			if ((Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor movementCursor) == false)
			{
				return;
			}
			// On a settlement placement cursor of another settle type, the click does nothing.
			if (movementCursor is SettlementPlacementCursor settlementPlacementCursor)
			{
				SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
				if (settleType == SettlementPlacementCursor.SettleType.AdvancedCity || settleType == SettlementPlacementCursor.SettleType.AdvancedCity_Selection)
				{
					settlementPlacementCursor.Back();
				}
			}
			else
			{
				Presentation.Presentation.PresentationCursorController.ChangeToSettlementPlacementCursor(movementCursor.EntityGUID, SettlementPlacementCursor.SettleType.AdvancedCity);
			}
		}

		/// <summary>
		/// Toggles the bombard cursor; unlike transfer, it takes the selection from the current
		/// cursor rather than the cached array.
		/// </summary>
		private void BombardmentButton_LeftClick()
		{
			if ((Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor movementCursor) == false)
			{
				return;
			}
			if (movementCursor is ArmyBombardCursor armyBombardCursor)
			{
				armyBombardCursor.Back();
			}
			else
			{
				Presentation.Presentation.PresentationCursorController.ChangeToArmyBombardCursor(movementCursor.EntityGUID, movementCursor.SelectedUnits, movementCursor.SelectedUnitCount, DamageActionType.Bombard);
			}
		}

		/// <summary>
		/// Clears the ticket without refreshing, so the disband button stays disabled until the
		/// next RefreshActions.
		/// </summary>
		private void OrderDisbandArmy_UponCompletion()
		{
			this.disbandOrderTicket = null;
		}

		/// <summary>
		/// Clears the ticket and refreshes at once with the current snapshot and the screen's
		/// selection, so the disband button becomes usable again.
		/// </summary>
		private void OrderDisbandArmy_UponCancel()
		{
			this.disbandOrderTicket = null;
			this.InternalRefreshActions(Snapshots.ArmyCursorSnapshot.PresentationData, this.militaryForceScreen.SelectedUnitInfos);
		}

		private void OrderDisbandArmy_UponException(Exception e)
		{
			// Logs the exception, then recovers the same way as a cancel.
			Diagnostics.LogException(e, 0);
			this.disbandOrderTicket = null;
			this.InternalRefreshActions(Snapshots.ArmyCursorSnapshot.PresentationData, this.militaryForceScreen.SelectedUnitInfos);
		}
		#endregion
	}
}
