/*
 * Shows pins for resource deposits from the world snapshot, hiding those on unexplored tiles, on
 * tiles counted in the local empire's available trade roads, or under an active battle report or
 * battle preview. A nested geoloc controller shows a separate item for deposits that are relevant
 * but have no displayed pin, where an extractor can be queued for the discovered resource. That
 * item is bound to the matching available construction of the settlement cursor snapshot.
 * Relevance also depends on several snapshots and on cursor and battle preview events, so those
 * trigger forced data refreshes. The pins activate only after the game, trade and world snapshots
 * have all been refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class ResourceDepositPinSubset : InfoPinsSubset<ResourceDepositInfo>
	{
		[Serializable]
		public class GeolocController : PinsGeolocController<ResourceDepositPinSubset, ResourceDepositGeolocItem, ResourceDepositInfo>
		{
			/// <summary>
			/// One cached construction index for each resource type, indexed by the resource's
			/// integer value; -1 means not looked up during the current refresh.
			/// </summary>
			private int[] workingExtractorConstructionIndicesPerResourceType;

			public GeolocController()
			{
				// Sized to the number of ResourceType enum values.
				workingExtractorConstructionIndicesPerResourceType = new int[Enum.GetValues(typeof(ResourceType)).Length];
			}

			protected override bool CanDisplayGeoloc()
			{
				return ResourceDepositPin.IsAnyExtractorQueueable();
			}

			protected override void OnBeginRefresh()
			{
				// Reset at the start of each refresh so construction indices are looked up again
				// from the current settlement cursor data.
				for (int i = 0; i < workingExtractorConstructionIndicesPerResourceType.Length; i++)
				{
					workingExtractorConstructionIndicesPerResourceType[i] = -1;
				}
			}

			protected override bool IsRelevant(ref ResourceDepositInfo info, int infoIndex)
			{
				if (!base.PinsSubset.IsEntityAllocated(ref info))
				{
					return false;
				}
				int pinCacheIndexFor = base.PinsSubset.GetPinCacheIndexFor(infoIndex);
				ref PinCache pinCache = ref base.PinsSubset.GetPinCache(pinCacheIndexFor);
				// Deposits already rejected as irrelevant data, or that already have a displayed
				// pin, get no geoloc item.
				if ((pinCache.DisplayFailure & PinCache.DisplayFailures.IrrelevantData) != 0)
				{
					return false;
				}
				if (pinCache.PinIndex >= 0)
				{
					return false;
				}
				int tileIndex = info.TileIndex;
				if (!ResourceDepositPin.IsExtractorQueueable(info.Resource, tileIndex))
				{
					return false;
				}
				// The current empire must have the resource marked as both appeared and
				// discovered.
				ref ResourceInfo resourceInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)info.Resource];
				if (!resourceInfo.HasAppeared || !resourceInfo.IsDiscovered)
				{
					return false;
				}
				int constructionIndex = workingExtractorConstructionIndicesPerResourceType[(int)info.Resource];
				// The construction index is looked up once per resource type per refresh; later
				// deposits of the same type reuse it.
				if (constructionIndex < 0)
				{
					constructionIndex = Snapshots.SettlementCursorSnapshot.PresentationData.GetExtractorAvailableConstructionIndex(info.Resource);
					workingExtractorConstructionIndicesPerResourceType[(int)info.Resource] = constructionIndex;
				}
				return true;
			}

			protected override void BindItem(ResourceDepositGeolocItem item, ref ResourceDepositInfo info, int infoIndex)
			{
				// Relies on IsRelevant having filled this resource's index earlier in the same
				// refresh.
				int constructionIndex = workingExtractorConstructionIndicesPerResourceType[(int)info.Resource];
				ref AvailableConstructionInfo constructionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.AvailableConstructionInfos[constructionIndex];
				SimulationEntityGUID settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
				item.Bind(ref info, ref constructionInfo, settlementGuid);
				item.Show(animated: false);
			}

			protected override void RefreshItem(ResourceDepositGeolocItem item, ref ResourceDepositInfo info, int infoIndex)
			{
				int constructionIndex = workingExtractorConstructionIndicesPerResourceType[(int)info.Resource];
				ref AvailableConstructionInfo constructionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.AvailableConstructionInfos[constructionIndex];
				// A refresh passes only the construction's failure flags to the item; the other
				// bound values are set once in BindItem.
				item.Refresh(constructionInfo.FailureFlags);
			}
		}

		/// <summary>
		/// Tiles whose available trade road for the local empire is not discardable; deposits there
		/// get no pin.
		/// </summary>
		private HashSet<int> tileIndicesWithExtractor = new HashSet<int>();

		[SerializeField]
		private GeolocController geolocs = new GeolocController();

		/// <summary>
		/// This subset does not stay activated all the time.
		/// </summary>
		public override bool AlwaysActivated => false;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Only world snapshot changes mark the deposit data dirty; the other sources force a
			// full data refresh because they affect relevance.
			Snapshots.WorldSnapshot.PresentationDataChanged += DirtyfyData;
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged += TradeAvailableSnapshot_PresentationDataChanged;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += SettlementCursorSnapshot_PresentationDataChanged;
			Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged += PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;
		}

		public override void OnPresentationShuttingDown()
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged -= PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= SettlementCursorSnapshot_PresentationDataChanged;
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged -= TradeAvailableSnapshot_PresentationDataChanged;
			Snapshots.WorldSnapshot.PresentationDataChanged -= DirtyfyData;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			// The set of excluded tiles depends on the local empire, so it is rebuilt when that
			// changes.
			RefreshTileIndicesForAvailableTradeRoads();
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			SetDirty(DirtyFlags.ForceDataRefresh);
		}

		public override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();
			// The geoloc controller is given this subset, which it reads through its PinsSubset
			// property.
			geolocs.PostLoad(this);
		}

		public override void PreUnload()
		{
			geolocs.PreUnload();
			base.PreUnload();
		}

		protected override void PostLoadPin(IPin pin)
		{
			base.PostLoadPin(pin);
			((ResourceDepositPin)pin).PinsSubset = this;
		}

		protected override void PreUnloadPin(IPin pin)
		{
			((ResourceDepositPin)pin).PinsSubset = null;
			base.PreUnloadPin(pin);
		}

		protected override bool IsReadyForActivation()
		{
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.TradeAvailableSnapshot.HasBeenRefreshedSinceStarted && Snapshots.WorldSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			// Geoloc items are cleared when the subset deactivates.
			geolocs.Clear();
		}

		protected override void GetRemoteData(out ResourceDepositInfo[] array, out int length, out int frame)
		{
			ref ArrayWithFrame<ResourceDepositInfo> resourceDepositInfo = ref Snapshots.WorldSnapshot.PresentationData.ResourceDepositInfo;
			array = resourceDepositInfo.Data;
			length = resourceDepositInfo.Length;
			frame = resourceDepositInfo.Frame;
		}

		protected override bool IsSameEntity(ref ResourceDepositInfo lhs, ref ResourceDepositInfo rhs)
		{
			// Deposits are identified by pool allocation index.
			return lhs.PoolAllocationIndex == rhs.PoolAllocationIndex;
		}

		protected override bool IsEntityAllocated(ref ResourceDepositInfo info)
		{
			// Only a positive pool allocation index counts as allocated.
			return info.PoolAllocationIndex > 0;
		}

		protected override bool HasChanged(ref ResourceDepositInfo lhs, ref ResourceDepositInfo rhs)
		{
			// A changed frame never marks a deposit's data or position dirty on its own; later
			// updates come from the forced refreshes that the event handlers request.
			return false;
		}

		protected override bool HasMoved(ref ResourceDepositInfo lhs, ref ResourceDepositInfo rhs)
		{
			return false;
		}

		protected override bool IsDataRelevant(int dataIndex)
		{
			ref ResourceDepositInfo data = ref GetData(dataIndex);
			if (data.PoolAllocationIndex < 0)
			{
				return false;
			}
			int tileIndex = data.TileIndex;
			// Tile indices outside the exploration map are logged and skipped instead of being
			// passed to the visibility lookups.
			if (tileIndex < 0 || tileIndex >= Snapshots.GameSnapshot.PresentationData.VisibilityInfo.ExplorationMap.Length)
			{
				Diagnostics.LogWarning($"[HGQC-5477] Found a ResourceDepositInfo with an invalid tile index (#{tileIndex})");
				return false;
			}
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
			{
				return false;
			}
			if (tileIndicesWithExtractor.Contains(tileIndex))
			{
				return false;
			}
			// While a battle report cursor covers the tile, or an army cursor's valid battle
			// preview includes it, the deposit pin is hidden.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor && battleReportCursor.IsTileIndexWithinBattle(tileIndex))
			{
				return false;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCursor && PresentationUtils.MilitaryForce.IsTileInsideValidBattlePreview(tileIndex))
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
			return WorldPosition.RowFromTileIndex(GetData(dataIndex).TileIndex);
		}

		protected override void OnPinsPositionRefresh(Camera camera, bool hasCameraMoved)
		{
			base.OnPinsPositionRefresh(camera, hasCameraMoved);
			// Geolocs read the remote array directly each time positions are refreshed, after the
			// base has positioned the pins.
			GetRemoteData(out var array, out var length, out var _);
			geolocs.Refresh(array, length, IsHiddenByConfig, ref PinWidthHeight, camera);
		}

		private void RefreshTileIndicesForAvailableTradeRoads()
		{
			// Rebuilt from scratch on each call, keeping only trade roads that are not discardable
			// for the local empire.
			tileIndicesWithExtractor.Clear();
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			AvailableTradeRoadInfo[] currentEmpireAvailableTradeRoad = Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad;
			int tradeRoadCount = currentEmpireAvailableTradeRoad.Length;
			for (int i = 0; i < tradeRoadCount; i++)
			{
				if (!Utils.GameUtils.Resources.IsAvailableTradeRoadDiscardable(ref currentEmpireAvailableTradeRoad[i], empireIndex))
				{
					tileIndicesWithExtractor.Add(currentEmpireAvailableTradeRoad[i].TileIndex);
				}
			}
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			SetDirty(DirtyFlags.ForceDataRefresh);
		}

		private void TradeAvailableSnapshot_PresentationDataChanged()
		{
			// The excluded tiles are rebuilt before the forced refresh so relevance checks see the
			// new set.
			RefreshTileIndicesForAvailableTradeRoads();
			SetDirty(DirtyFlags.ForceDataRefresh);
		}

		private void SettlementCursorSnapshot_PresentationDataChanged()
		{
			SetDirty(DirtyFlags.ForceDataRefresh);
		}

		private void PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged(PresentationBattlePreview presentationBattlePreview, bool shown)
		{
			SetDirty(DirtyFlags.ForceDataRefresh);
		}
	}
}
