/*
 * Shows map pins for the trade-road deposits available to the local empire and highlights the pin
 * whose extractor is currently selected. GetRemoteData hands the base class the snapshot array and
 * a frame stamp. The identity overrides make the base match entries by deposit index, treat every
 * match as changed and never as moved. IsDataRelevant filters entries, and pin highlight state is
 * recomputed from FindSelectedExtractor when a pin is shown and whenever the diplomatic cursor
 * snapshot, the minor faction screen selection or the cursor changes. Event subscriptions made in
 * OnPresentationStarted are released in OnPresentationShuttingDown, so the two must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	[System.Serializable]
	public class TradeRoadDepositPinsSubset : InfoPinsSubset<AvailableTradeRoadInfo>
	{
		/// <summary>
		/// Cached at presentation start and cleared at shutdown; FindSelectedExtractor null-checks
		/// it before reading the selection.
		/// </summary>
		private MinorFactionScreen minorFactionScreen;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Trade data changes only mark data dirty so the base re-reads it, while diplomatic
			// cursor changes re-evaluate highlight states without reloading data.
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged += DirtyfyData;
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += RefreshPinsState;
			minorFactionScreen = WindowsUtils.GetWindow<MinorFactionScreen>();
			minorFactionScreen.SelectedExtractorChanged += RefreshPinsState;
		}

		public override void OnPresentationShuttingDown()
		{
			// Unsubscribing must happen before the field is nulled, otherwise this line would
			// dereference null.
			minorFactionScreen.SelectedExtractorChanged -= RefreshPinsState;
			minorFactionScreen = null;
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged -= DirtyfyData;
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= RefreshPinsState;
			base.OnPresentationShuttingDown();
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// The cursor feeds both IsDataRelevant (battle report filtering) and
			// FindSelectedExtractor, so data is forced dirty and highlight states are recomputed.
			DirtyfyForceData();
			RefreshPinsState();
		}

		protected override bool IsReadyForActivation()
		{
			return Snapshots.TradeAvailableSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void GetRemoteData(out AvailableTradeRoadInfo[] array, out int length, out int frame)
		{
			TradeAvailableSnapshot.Data presentationData = Snapshots.TradeAvailableSnapshot.PresentationData;
			array = presentationData.CurrentEmpireAvailableTradeRoad;
			length = array.Length;
			// The frame is the newest of five stamps, so a change to any of them yields a newer
			// frame; for stamps 10, 12, 7, 15 and 9 the result is 15.
			frame = Mathf.Max(Mathf.Max(Mathf.Max(presentationData.LastAvailableTradeRoadFrame, presentationData.LastTradeRoadAllocatorFrame), Mathf.Max(presentationData.LastRoundHouseAllocatorFrame, presentationData.LastResourceDepositFrame)), presentationData.LastDistrictInfoFrame);
		}

		protected override bool IsSameEntity(ref AvailableTradeRoadInfo lhs, ref AvailableTradeRoadInfo rhs)
		{
			// Pins are matched across refreshes by deposit index alone, so two entries sharing a
			// deposit index count as the same entity.
			return lhs.DepositIndex == rhs.DepositIndex;
		}

		protected override bool IsEntityAllocated(ref AvailableTradeRoadInfo lhs)
		{
			return true;
		}

		protected override bool HasChanged(ref AvailableTradeRoadInfo lhs, ref AvailableTradeRoadInfo rhs)
		{
			// Returning true makes every matched pin take the new data on each update.
			return true;
		}

		protected override bool HasMoved(ref AvailableTradeRoadInfo lhs, ref AvailableTradeRoadInfo rhs)
		{
			// Returning false means the base never treats an entry as moved, even if its tile
			// index differs.
			return false;
		}

		protected override void PostLoadPin(IPin pin)
		{
			base.PostLoadPin(pin);
			TradeRoadDepositPin tradeRoadDepositPin = (TradeRoadDepositPin)pin;
			// The pin gets a back-reference and its Switch event is routed here; PreUnloadPin
			// undoes both before the base unloads, so a recycled pin stops reporting to this
			// subset.
			tradeRoadDepositPin.PinsSubset = this;
			tradeRoadDepositPin.Switch += TradePin_Switch;
		}

		protected override void PreUnloadPin(IPin pin)
		{
			TradeRoadDepositPin tradeRoadDepositPin = (TradeRoadDepositPin)pin;
			tradeRoadDepositPin.PinsSubset = null;
			tradeRoadDepositPin.Switch -= TradePin_Switch;
			base.PreUnloadPin(pin);
		}

		protected override bool IsDataRelevant(int dataIndex)
		{
			ref AvailableTradeRoadInfo data = ref GetData(dataIndex);
			// The tile check comes first because the battle report check below reads TileIndex;
			// entries without a tile, discardable for the local empire, without a deposit, or
			// inside the shown battle are hidden.
			if (data.TileIndex < 0)
			{
				return false;
			}
			if (GameUtils.Resources.IsAvailableTradeRoadDiscardable(ref data, (int)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex))
			{
				return false;
			}
			if (data.DepositIndex < 0)
			{
				return false;
			}
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor && battleReportCursor.IsTileIndexWithinBattle(data.TileIndex))
			{
				return false;
			}
			return true;
		}

		protected override Vector3 ComputeWorldPosition(int dataIndex)
		{
			return PositioningUtils.ComputeWorldPosition(GetData(dataIndex).TileIndex);
		}

		protected override int ComputeLineIndex(int dataIndex)
		{
			// The line index is the map row of the deposit's tile.
			return WorldPosition.RowFromTileIndex(GetData(dataIndex).TileIndex);
		}

		protected override void OnPinShown(IPin pin, ref PinCache cache, bool instant)
		{
			base.OnPinShown(pin, ref cache, instant);
			SimulationEntityGUID simulationEntityGUID = FindSelectedExtractor();
			TradeRoadDepositPin tradeRoadDepositPin = (TradeRoadDepositPin)pin;
			// A pin is highlighted only when a valid extractor is selected and it equals the
			// extractor cached on the pin.
			tradeRoadDepositPin.State = simulationEntityGUID.IsValid && tradeRoadDepositPin.DataCache.ExtractorGuid == simulationEntityGUID;
		}

		protected override void OnPinHidden(IPin pin, ref PinCache cache, bool instant)
		{
			base.OnPinHidden(pin, ref cache, instant);
			((TradeRoadDepositPin)pin).State = false;
		}

		private SimulationEntityGUID FindSelectedExtractor()
		{
			// Priority order: a diplomatic cursor on a selected extractor wins if its snapshot has
			// been refreshed; otherwise the minor faction screen's selection if it is shown;
			// otherwise Zero.
			if (Presentation.Presentation.PresentationCursorController != null && Snapshots.DiplomaticCursorSnapshot != null && Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedExtractor && Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return Snapshots.DiplomaticCursorSnapshot.PresentationData.ExtractorGuid;
			}
			if (minorFactionScreen != null && minorFactionScreen.Shown)
			{
				return minorFactionScreen.SelectedExtractor;
			}
			return SimulationEntityGUID.Zero;
		}

		private void RefreshPinsState()
		{
			SimulationEntityGUID simulationEntityGUID = FindSelectedExtractor();
			// Walks the current pin caches; caches with a negative PinIndex have no loaded pin and
			// are skipped.
			for (int i = 0; i < base.CurrentPinCacheCount; i++)
			{
				int pinCacheIndex = GetPinCacheIndex(i);
				ref PinCache pinCache = ref GetPinCache(pinCacheIndex);
				if (pinCache.PinIndex >= 0)
				{
					TradeRoadDepositPin tradeRoadDepositPin = (TradeRoadDepositPin)GetPin(pinCache.PinIndex);
					tradeRoadDepositPin.State = simulationEntityGUID.IsValid && tradeRoadDepositPin.DataCache.ExtractorGuid == simulationEntityGUID;
				}
			}
		}

		private void TradePin_Switch(TradeRoadDepositPin source, bool state)
		{
			// Turning a pin on opens a diplomatic cursor when the seller is a major empire.
			// Otherwise it selects the extractor on the minor faction screen and moves to the
			// settlement cursor, resolving tile to territory to settlement. Turning a pin off
			// steps the current cursor back.
			if (state)
			{
				ref TradeRoadDepositPin.Cache dataCache = ref source.DataCache;
				int sellerIndex = dataCache.SellerIndex;
				if (GameUtils.IsMajorEmpire(sellerIndex))
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(dataCache.SellerIndex, dataCache.ExtractorGuid);
				}
				else
				{
					WindowsUtils.GetWindow<MinorFactionScreen>()?.SelectExtractor(dataCache.ExtractorGuid);
					ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[dataCache.TileIndex];
					ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[tileInfo.TerritoryIndex];
					ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[territoryInfo.SettlementIndex];
					Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor((SimulationEntityGUID)settlementInfo.SimulationEntityGUID);
				}
			}
			else
			{
				Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
			}
		}
	}
}
