/*
 * Fills the army screen's unit list from an army snapshot and can append one preview item after
 * the real units. PostLoad/PreUnload and Load/Unload each subscribe and then unsubscribe one event
 * handler, and those pairs must stay symmetric. The refresh hooks read
 * militaryForceCache.ShowPreviewItem, so the cache has to be refreshed before the preview panel
 * and preview item are updated. Each unit item's order badge comes from the active presentation
 * cursor, which is mapped to an ArmyActionType. If the unit is not part of that action, the badge
 * falls back to the army's go-to path status.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using ActionStatus = Cyrotor.Mercury.Interop.ActionStatus;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Every lifecycle method dereferences the three serialized fields at the bottom without null
	/// checks, so all three must be assigned on the prefab.
	/// </summary>
	public class ArmyScreen_MilitaryForceManagementPanel : MilitaryForceManagementPanel<ArmyCursorSnapshot.Data>
	{
		public override void PostLoad(IMilitaryForceScreen militaryForceScreen)
		{
			base.PostLoad(militaryForceScreen);
			// Hands the cache its header title and format keys right after base setup, before any
			// Bind reaches it.
			this.militaryForceCache.PostLoad("%ArmyScreenArmyPanelHeaderTitle", "%ArmyScreenArmyPanelHeaderFormat");
			this.previewUnitItem.SetTooltipAnchor(base.UITransform);
			// The same handler is removed in PreUnload; skipping either side would leave a
			// duplicate or dangling subscription on the preview item.
			this.previewUnitItem.Switch += new Action<UnitItem_Toggle, bool>(this.PreviewUnitItem_Switch);
		}

		public override void PreUnload()
		{
			// Teardown runs in reverse of PostLoad: this panel's own state first, then the base
			// class.
			this.militaryForceCache.PreUnload();
			this.previewUnitItem.SetTooltipAnchor(null);
			this.previewUnitItem.Switch -= new Action<UnitItem_Toggle, bool>(this.PreviewUnitItem_Switch);
			base.PreUnload();
		}

		public override void Bind(ArmyCursorSnapshot.Data armyData)
		{
			this.militaryForceCache.Bind(armyData);
		}

		public override void Unbind(bool instant = false)
		{
			this.militaryForceCache.Unbind();
			// The instant flag only affects how the preview panel hides; the cache is unbound
			// either way.
			this.unitPreviewPanel.Hide(instant);
		}

		public override void Clear()
		{
			this.previewUnitItem.Unbind(false);
			// Moves the preview item out of the units table and back to its idle anchor before the
			// base panel clears.
			this.previewUnitItem.transform.SetParent(this.previewUnitItemInitialAnchor.transform);
			base.Clear();
		}

		protected override void Load()
		{
			// The preview panel is loaded before subscribing to its event, so the event is not
			// hooked on an unloaded panel.
			this.unitPreviewPanel.LoadIfNecessary();
			base.Load();
			this.unitPreviewPanel.RefreshFrozenChanged += this.UnitPreviewPanelRefreshFrozenChanged;
		}

		protected override void Unload()
		{
			this.unitPreviewPanel.RefreshFrozenChanged -= this.UnitPreviewPanelRefreshFrozenChanged;
			base.Unload();
		}

		protected override bool IsRefreshFrozen(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> unitInfos)
		{
			// A hidden preview panel never blocks a refresh, even if its frozen flag is set.
			return this.unitPreviewPanel.Shown && this.unitPreviewPanel.RefreshFrozen;
		}

		protected override void RefreshCacheBeforeFreeze(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> unitInfos)
		{
			this.militaryForceCache.Refresh(armyData, unitInfos);
		}

		protected override void RefreshBeforeFreeze(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> unitInfos)
		{
			bool showPreviewItem = this.militaryForceCache.ShowPreviewItem;
			// Visibility follows the cache's flag, so RefreshCacheBeforeFreeze must already have
			// run for the current army.
			this.unitPreviewPanel.UpdateVisibility(showPreviewItem, false);
			this.unitPreviewPanel.Dirtyfy();
		}

		protected override void RefreshEnded(ArmyCursorSnapshot.Data armyData, ListOfStruct<UnitInfo> unitInfos)
		{
			this.RefreshUnitPreviewItem(armyData, this.militaryForceCache.ShowPreviewItem);
			this.RefreshStampTags(armyData.IsNomadic);
		}

		protected override void SpecificRefreshUnitItem(UnitItem_Toggle sourceUnitItem, ref UnitInfo unitInfo)
		{
			UIMapper currentOrderMapper = null;
			bool showCurrentOrder = false;
			// Yields None when the current cursor is not an army cursor or is the plain selection
			// cursor.
			ArmyActionType armyActionTypeFromBaseArmyCursor = this.GetArmyActionTypeFromBaseArmyCursor(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor);
			if (this.ShouldFeedbackUnitParticipationInCurrentAction(armyActionTypeFromBaseArmyCursor, ref unitInfo))
			{
				currentOrderMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(armyActionTypeFromBaseArmyCursor);
				showCurrentOrder = true;
			}
			else
			{
				ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
				// A negative index means the army has no go-to action, so the badge stays hidden.
				if (presentationData.GoToActionInfoIndex >= 0)
				{
					ref ArmyGoToActionInfo goToActionInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyGoToActionInfo.Data[presentationData.GoToActionInfoIndex];
					ActionStatus actionStatus = goToActionInfo.ActionStatus;
					switch (actionStatus)
					{
					case ActionStatus.None:
						break;
					// Only an accepted path shows a badge, and it uses the Move mapper.
					case ActionStatus.PathfindingAccepted:
						currentOrderMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(ArmyActionType.Move);
						showCurrentOrder = true;
						break;
					default:
						// Defined statuses without a case fall through silently; only values
						// outside the enum are logged.
						if (!Enum.IsDefined(typeof(ActionStatus), actionStatus))
						{
							Diagnostics.LogError(string.Concat(new string[]
							{
								"Unhandled ",
								typeof(ActionStatus).Name,
								" value: '",
								goToActionInfo.ActionStatus.ToString(),
								"'. Please handle it."
							}));
						}
						break;
					}
				}
			}
			// Appendices are optional components, and a null result means this item has none to
			// refresh.
			UnitItemAppendix_CurrentOrder unitItemAppendix_CurrentOrder = sourceUnitItem.Appendix<UnitItemAppendix_CurrentOrder>();
			if (unitItemAppendix_CurrentOrder != null)
			{
				unitItemAppendix_CurrentOrder.Refresh(showCurrentOrder, currentOrderMapper);
			}
			UnitItemAppendix_NavalTransport unitItemAppendix_NavalTransport = sourceUnitItem.Appendix<UnitItemAppendix_NavalTransport>();
			if (unitItemAppendix_NavalTransport != null)
			{
				unitItemAppendix_NavalTransport.Refresh(ref unitInfo);
			}
		}

		protected override bool CanSelectUnitsFromCurrentCursor(ArmyCursorSnapshot.Data armyData)
		{
			// The plain base cursor and ArmyCursor always allow selection. Any other army cursor
			// allows it only once it holds a selected unit: a transfer cursor with 0 selected
			// units returns false.
			BaseArmyCursor baseArmyCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor;
			if (baseArmyCursor == null)
			{
				return false;
			}
			Type type = baseArmyCursor.GetType();
			if (type == typeof(BaseArmyCursor))
			{
				return true;
			}
			if (type == typeof(ArmyCursor))
			{
				return true;
			}
			return baseArmyCursor.SelectedUnitCount > 0;
		}

		protected override bool CanUnitParticipateToCurrentAction(ArmyCursorSnapshot.Data armyData, ref UnitInfo unitInfo)
		{
			BaseArmyCursor baseArmyCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor;
			if (baseArmyCursor == null)
			{
				return false;
			}
			// Only the bombard cursor restricts units. The unit's definition must have ability
			// flag 16 set. The movement threshold depends on flag 26: without it the unit needs a
			// full movement ratio, with it half is enough. Example: a ratio of 0.75 passes with
			// flag 26 and fails without it.
			if (baseArmyCursor is ArmyBombardCursor)
			{
				UnitDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(unitInfo.UnitDefinitionName);
				if (!constructibleDefinition.TagAsAbilities[16])
				{
					return false;
				}
				if (!constructibleDefinition.TagAsAbilities[26])
				{
					if (unitInfo.MovementRatio < FixedPoint.One)
					{
						return false;
					}
				}
				else if (unitInfo.MovementRatio < FixedPoint.HalfOne)
				{
					return false;
				}
			}
			return true;
		}

		protected override int GetNumberOfUnitItems()
		{
			// The preview item takes one extra slot: 5 units plus the preview give 6.
			int numberOfUnitItems = base.GetNumberOfUnitItems();
			if (!this.militaryForceCache.ShowPreviewItem)
			{
				return numberOfUnitItems;
			}
			return numberOfUnitItems + 1;
		}

		private void RefreshUnitPreviewItem(ArmyCursorSnapshot.Data armyData, bool showPreviewItem)
		{
			// The preview item counts as bound when it holds the leader's definition. The bound
			// state drives the rebind path, so a bound item is not rebound on every refresh.
			bool isBoundToLeader = this.previewUnitItem.IsBoundToUnitDefinition(armyData.LeaderUnitDefinitionName);
			if (!showPreviewItem)
			{
				// The item is only unbound and re-parented if it currently sits in the units
				// table, so repeated hidden refreshes do nothing.
				if (this.previewUnitItem.transform.parent == this.UnitItemsTable.transform)
				{
					this.previewUnitItem.Unbind(false);
					this.previewUnitItem.transform.SetParent(this.previewUnitItemInitialAnchor.transform);
				}
				return;
			}
			UnitDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(armyData.LeaderUnitDefinitionName);
			// Binds and moves the item into the table only when it does not already hold the
			// leader's definition.
			if (!isBoundToLeader)
			{
				this.previewUnitItem.BindAsPreview(this.militaryForceCache.EmpireIndex, constructibleDefinition, false);
				this.previewUnitItem.transform.SetParent(this.UnitItemsTable.transform);
			}
			// Places the preview right after the first NumberOfUnits children. With 4 units it
			// takes index 4, the fifth position.
			this.previewUnitItem.transform.SetSiblingIndex(this.militaryForceCache.NumberOfUnits);
			UnitItemAppendix_FoodGauge unitItemAppendix_FoodGauge = this.previewUnitItem.Appendix<UnitItemAppendix_FoodGauge>();
			if (unitItemAppendix_FoodGauge != null)
			{
				unitItemAppendix_FoodGauge.Refresh(armyData.GrowthStockFlooredInPercent, armyData.GrowthStock, armyData.GrowthLimit);
			}
			// Clicks only matter in god mode, which matches the guard in PreviewUnitItem_Switch.
			this.previewUnitItem.UITransform.InteractiveSelf = GodMode.Enabled;
		}

		private bool ShouldFeedbackUnitParticipationInCurrentAction(ArmyActionType armyActionType, ref UnitInfo unitInfo)
		{
			// Transfer marks selected units. MoveAndEmbark marks every unit while none is
			// selected, then only the selected ones. Bombard marks only the bombarding unit, and
			// an advanced city placement marks only settlers.
			switch (armyActionType)
			{
			case ArmyActionType.Transfer:
			{
				return this.militaryForceScreen.IsUnitSelected(unitInfo.SimulationEntityGUID);
			}
			case ArmyActionType.MoveAndEmbark:
			{
				DestinationAirportSelectionCursor destinationAirportSelectionCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as DestinationAirportSelectionCursor;
				// Example: an airport cursor with 0 selected units marks all units; with 2
				// selected it marks just those 2.
				return !(destinationAirportSelectionCursor == null) && (destinationAirportSelectionCursor.SelectedUnitCount == 0 || this.militaryForceScreen.IsUnitSelected(unitInfo.SimulationEntityGUID));
			}
			case ArmyActionType.Bombard:
			{
				ArmyBombardCursor armyBombardCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as ArmyBombardCursor;
				return !(armyBombardCursor == null) && armyBombardCursor.UnitGUID == unitInfo.SimulationEntityGUID;
			}
			case ArmyActionType.BuildAdvancedCity:
			{
				SettlementPlacementCursor settlementPlacementCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SettlementPlacementCursor;
				if (settlementPlacementCursor == null)
				{
					return false;
				}
				SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
				return (settleType == SettlementPlacementCursor.SettleType.AdvancedCity || settleType == SettlementPlacementCursor.SettleType.AdvancedCity_Selection) && unitInfo.IsSettler;
			}
			case ArmyActionType.Attack:
			case ArmyActionType.Ransack:
			case ArmyActionType.Board:
			case ArmyActionType.Disembark:
			case ArmyActionType.BuildCamp:
			case ArmyActionType.BuildCity:
			case ArmyActionType.Move:
			case ArmyActionType.Encampment:
			case ArmyActionType.Heal:
			case ArmyActionType.Fortification:
			case ArmyActionType.Patrol:
			case ArmyActionType.CutForest:
			case ArmyActionType.Ability:
			case ArmyActionType.Convert:
			case ArmyActionType.Retreat:
			case ArmyActionType.Clear:
			case ArmyActionType.None:
			case ArmyActionType.StealTerritory:
				return false;
			}
			// Defined values without a case return false quietly; only out-of-range values are
			// logged.
			if (Enum.IsDefined(typeof(ArmyActionType), armyActionType))
			{
				return false;
			}
			Diagnostics.LogError(string.Concat(new string[]
			{
				"Unhandled ",
				typeof(ArmyActionType).Name,
				" value: '",
				armyActionType.ToString(),
				"'. Please handle it!"
			}));
			return false;
		}

		private ArmyActionType GetArmyActionTypeFromBaseArmyCursor(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			BaseArmyCursor baseArmyCursor = cursor as BaseArmyCursor;
			if (baseArmyCursor == null)
			{
				return ArmyActionType.None;
			}
			// Exact type checks come first, so these two cursors map to None even though they pass
			// the BaseArmyCursor cast. The later is-tests also match subclasses, so the first
			// matching test wins.
			Type type = baseArmyCursor.GetType();
			if (type == typeof(BaseArmyCursor) || type == typeof(ArmyCursor))
			{
				return ArmyActionType.None;
			}
			if (baseArmyCursor is ArmyAttackCursor)
			{
				return ArmyActionType.Attack;
			}
			if (baseArmyCursor is ArmyCutForestCursor)
			{
				return ArmyActionType.CutForest;
			}
			if (baseArmyCursor is ArmyMoveCursor)
			{
				return ArmyActionType.Move;
			}
			if (baseArmyCursor is ArmyTransferUnitsCursor)
			{
				return ArmyActionType.Transfer;
			}
			if (baseArmyCursor is DestinationAirportSelectionCursor)
			{
				return ArmyActionType.MoveAndEmbark;
			}
			SettlementPlacementCursor settlementPlacementCursor = baseArmyCursor as SettlementPlacementCursor;
			if (settlementPlacementCursor != null)
			{
				SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
				// Both advanced city settle types map to the same action; any other settle type is
				// logged and treated as None.
				switch (settleType)
				{
				case SettlementPlacementCursor.SettleType.Camp:
					return ArmyActionType.BuildCamp;
				case SettlementPlacementCursor.SettleType.FirstCity:
					return ArmyActionType.BuildCity;
				case SettlementPlacementCursor.SettleType.AdvancedCity:
				case SettlementPlacementCursor.SettleType.AdvancedCity_Selection:
					return ArmyActionType.BuildAdvancedCity;
				}
				Diagnostics.LogError(string.Concat(new string[]
				{
					"Unhandled ",
					typeof(SettlementPlacementCursor.SettleType).Name,
					" value: '",
					settleType.ToString(),
					"'. Please handle it!"
				}));
				return ArmyActionType.None;
			}
			if (baseArmyCursor is ArmyBombardCursor)
			{
				return ArmyActionType.Bombard;
			}
			if (baseArmyCursor is ArmyRansackCursor)
			{
				return ArmyActionType.Ransack;
			}
			if (baseArmyCursor is ArmyStealTerritoryCursor)
			{
				return ArmyActionType.StealTerritory;
			}
			// An army cursor type not listed above is logged and shows no order.
			Diagnostics.LogError("Unhandled " + type.Name + ". Please handle it!");
			return ArmyActionType.None;
		}

		private void RefreshStampTags(bool isNomadic)
		{
			// Tags are only rebuilt when the stamp is loaded; isNomadic is captured by the
			// delegate for that call.
			StampUtils.RefreshTagsIfLoaded(ref this.Stamp, delegate(ref UIStamp stamp)
			{
				this.ArmyManagementPanel_Tagger(ref stamp, isNomadic);
			});
		}

		private void ArmyManagementPanel_Tagger(ref UIStamp stamp, bool isNomadic)
		{
			if (isNomadic)
			{
				// Non-nomadic armies get no tag from this tagger.
				stamp.AddTag(global::Cyrotor.Mercury.Data.HelpLayer.HelpLayerTags.NomadicTag);
			}
		}

		private void UnitPreviewPanelRefreshFrozenChanged(bool isRefreshFrozen)
		{
			// When the preview panel unfreezes, the refresh that was held back is re-run from the
			// current snapshot and the screen's sorted units. Nothing happens while this panel is
			// hidden.
			if (!isRefreshFrozen && base.Shown)
			{
				base.Refresh(Snapshots.ArmyCursorSnapshot.PresentationData, this.militaryForceScreen.SortedUnitInfos);
			}
		}

		private void PreviewUnitItem_Switch(UnitItem_Toggle sourceUnitItem, bool state)
		{
			// Outside god mode the preview item's switch does nothing.
			if (!GodMode.Enabled)
			{
				return;
			}
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			// Only a click on an item in the Preview state posts an order to add the next nomadic
			// unit to the shown army.
			if (sourceUnitItem.UnitItemState == UnitItem2.UnitItemStates.Preview)
			{
				OrderAddNextNomadicUnit orderAddNextNomadicUnit = new OrderAddNextNomadicUnit();
				orderAddNextNomadicUnit.ArmyGUID = presentationData.EntityGUID;
				SandboxManager.PostOrder(orderAddNextNomadicUnit);
			}
		}

		/// <summary>
		/// Shows or hides with the cache's preview flag. Its frozen state holds back this panel's
		/// refreshes.
		/// </summary>
		[Header("Preview")]
		[SerializeField]
		private ArmyScreen_UnitPreviewPanel unitPreviewPanel;

		/// <summary>
		/// Parent of the preview item whenever it is not shown in the units table.
		/// </summary>
		[SerializeField]
		private UITransform previewUnitItemInitialAnchor;

		/// <summary>
		/// A single reused item. It moves between the idle anchor and the units table instead of
		/// being recreated.
		/// </summary>
		[SerializeField]
		private UnitItem_Toggle previewUnitItem;
	}
}
