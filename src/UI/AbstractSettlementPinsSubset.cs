/*
 * Keeps one screen pin per settlement listed in the game snapshot and decides which of them to
 * show, where to place them and which one is marked as selected. Subclasses add their own
 * relevance test through the ref overload of IsDataRelevant, and the sealed overrides supply the
 * data source, identity, allocation and movement rules to InfoPinsSubset. Snapshot, cursor and
 * visibility events re-mark the data as dirty, and the pin hooks keep each pin's selected or
 * highlighted state matched to the settlement-cursor snapshot. Subscriptions are made after the
 * base presentation start and removed before the base shutdown.
 */
using System.Collections;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class AbstractSettlementPinsSubset : InfoPinsSubset<SettlementInfo>
	{
		/// <summary>
		/// Numerator for the distance-scaled line height in SetPinPosition; the height shrinks as
		/// the camera moves away.
		/// </summary>
		[SerializeField]
		private float pinLineHeightFactor = 4500f;

		/// <summary>
		/// Numerator for the distance-scaled screen offset in SetPinPosition.
		/// </summary>
		[SerializeField]
		private float offsetFactor = 1500f;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Any new game snapshot frame marks data dirty, while cursor and visibility changes
			// force a full data refresh, because relevance depends on them even when the
			// settlement frame has not changed.
			Snapshots.GameSnapshot.PresentationDataChanged += DirtyfyData;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += DirtyfyForceData;
			Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.SettlementPinsSubsetVisibilityDataChanged += DirtyfyForceData;
		}

		public override void OnPresentationShuttingDown()
		{
			// Handlers are detached in reverse order and before the base shutdown, so no dirty
			// request arrives once the shared data has been cleared.
			Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.SettlementPinsSubsetVisibilityDataChanged -= DirtyfyForceData;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= DirtyfyForceData;
			Snapshots.GameSnapshot.PresentationDataChanged -= DirtyfyData;
			base.OnPresentationShuttingDown();
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// Relevance checks read the current cursor, so a cursor change must re-run them for
			// every settlement.
			DirtyfyForceData();
		}

		/// <summary>
		/// Subclass filter, applied first by the sealed IsDataRelevant(int) before the shared
		/// cursor and visibility checks.
		/// </summary>
		protected abstract bool IsDataRelevant(ref SettlementInfo settlementInfo);

		/// <summary>
		/// Highlights only the pin whose settlement GUID equals the argument and clears the
		/// highlight on every other displayed pin.
		/// </summary>
		internal void RefreshHighlightedSettlement(SimulationEntityGUID settlementGuid)
		{
			int currentPinCacheCount = CurrentPinCacheCount;
			for (int i = 0; i < currentPinCacheCount; i++)
			{
				ref PinCache pinCache = ref GetPinCache(GetPinCacheIndex(i));
				// A negative PinIndex means this cache entry has no pin instance right now, so
				// there is nothing to update.
				if (pinCache.PinIndex >= 0)
				{
					AbstractSettlementPin abstractSettlementPin = (AbstractSettlementPin)GetPin(pinCache.PinIndex);
					abstractSettlementPin.SetHighlighted(abstractSettlementPin.SettlementGUID == settlementGuid);
				}
			}
		}

		protected override void PostLoadPin(IPin pin)
		{
			// Gives the pin a back-reference to this subset; PreUnloadPin clears it again.
			base.PostLoadPin(pin);
			((AbstractSettlementPin)pin).PinsSubset = this;
		}

		protected override void PreUnloadPin(IPin pin)
		{
			base.PreUnloadPin(pin);
			((AbstractSettlementPin)pin).PinsSubset = null;
		}

		protected override bool IsReadyForActivation()
		{
			// The pins stay inactive until the game snapshot has produced data at least once since
			// the presentation started.
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnPinsConfigChanged()
		{
			// After a config change every displayed pin is marked dirty so it redraws with the new
			// settings.
			base.OnPinsConfigChanged();
			int currentPinCacheCount = CurrentPinCacheCount;
			for (int i = 0; i < currentPinCacheCount; i++)
			{
				ref PinCache pinCache = ref GetPinCache(GetPinCacheIndex(i));
				if (pinCache.PinIndex >= 0)
				{
					((AbstractSettlementPin)GetPin(pinCache.PinIndex)).Dirtyfy();
				}
			}
		}

		protected sealed override void GetRemoteData(out SettlementInfo[] array, out int length, out int frame)
		{
			// Reads the data by ref so the array, length and frame come from the same snapshot
			// entry.
			ref ArrayWithFrame<SettlementInfo> settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo;
			array = settlementInfo.Data;
			length = settlementInfo.Length;
			frame = settlementInfo.Frame;
		}

		protected sealed override bool IsSameEntity(ref SettlementInfo lhs, ref SettlementInfo rhs)
		{
			// Settlements are identified by GUID, so a slot that now holds a different GUID is
			// unregistered and registered again.
			return lhs.SimulationEntityGUID == rhs.SimulationEntityGUID;
		}

		protected sealed override bool HasChanged(ref SettlementInfo lhs, ref SettlementInfo rhs)
		{
			// Every new frame marks each matching settlement's pin data as dirty, since any field
			// may have changed.
			return true;
		}

		protected sealed override bool HasMoved(ref SettlementInfo lhs, ref SettlementInfo rhs)
		{
			// Only a tile change counts as movement and triggers a world position update.
			return lhs.TileIndex != rhs.TileIndex;
		}

		protected sealed override bool IsEntityAllocated(ref SettlementInfo lhs)
		{
			// Allocated means a non-zero GUID and a non-negative pool index; a zero GUID is never
			// allocated.
			if (lhs.SimulationEntityGUID != 0L)
			{
				return lhs.PoolAllocationIndex >= 0;
			}
			return false;
		}

		protected sealed override bool IsDataRelevant(int dataIndex)
		{
			ref SettlementInfo settlementInfo = ref GetData(dataIndex);
			if (!IsDataRelevant(ref settlementInfo))
			{
				return false;
			}
			// A settlement is hidden while the current cursor is already working on it: the
			// placement cursor for the same settlement, or the battle report cursor whose battle
			// is on this settlement's tile.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor != null)
			{
				if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseConstructiblePlacementCursor baseConstructiblePlacementCursor)
				{
					if (baseConstructiblePlacementCursor.SettlementGUID == settlementInfo.SimulationEntityGUID)
					{
						return false;
					}
				}
				else if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor)
				{
					PresentationBattle presentationBattle = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetBattleAt(new WorldPosition(settlementInfo.TileIndex));
					if (presentationBattle != null && presentationBattle.BattleGuid == battleReportCursor.BattleGuid)
					{
						return false;
					}
				}
			}
			// Settlements on tiles that are neither visible nor explored are hidden; explored
			// tiles that are no longer visible still show a pin.
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(settlementInfo.TileIndex) && !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(settlementInfo.TileIndex))
			{
				return false;
			}
			return true;
		}

		protected sealed override int ComputeLineIndex(int dataIndex)
		{
			// The line index is the tile's row, taken from the tile index.
			return WorldPosition.RowFromTileIndex(GetData(dataIndex).TileIndex);
		}

		protected sealed override Vector3 ComputeWorldPosition(int dataIndex)
		{
			return PositioningUtils.ComputeWorldPosition(GetData(dataIndex).TileIndex);
		}

		protected sealed override void SetPinPosition(IPin pin, int dataIndex, ref Vector3 worldPosition, ref Vector2 screenPosition, Camera camera)
		{
			AbstractSettlementPin abstractSettlementPin = (AbstractSettlementPin)pin;
			// Both values scale inversely with camera distance: at a distance of 1500 with the
			// default factors, the line height is 4500 / 1500 = 3 and the offset is 1500 / 1500 =
			// 1.
			float cameraDistance = Vector3.Distance(camera.transform.position, worldPosition);
			float pinLineHeight = pinLineHeightFactor / cameraDistance;
			float pinOffset = offsetFactor / cameraDistance;
			abstractSettlementPin.PinLineHeight = pinLineHeight;
			// The pin is shifted from the projected screen point by the offset, with x increased
			// and y decreased.
			abstractSettlementPin.UITransform.Position2D = screenPosition + new Vector2(pinOffset, 0f - pinOffset);
		}

		protected override void OnPinShown(IPin pin, ref PinCache pinCache, bool instant)
		{
			base.OnPinShown(pin, ref pinCache, instant);
			// A newly shown pin takes its selected state at once instead of waiting for the next
			// data refresh.
			SimulationEntityGUID settlementGuid = FindSelectedSettlementGuid();
			AbstractSettlementPin abstractSettlementPin = (AbstractSettlementPin)pin;
			abstractSettlementPin.SetState(settlementGuid == abstractSettlementPin.SettlementGUID);
		}

		protected override void OnPinDataRefreshed(IPin pin, ref PinCache cache)
		{
			base.OnPinDataRefreshed(pin, ref cache);
			// One pin's refresh re-evaluates the selected state of all displayed pins, because the
			// selection may have moved to another settlement.
			RefreshSelectedSettlement();
		}

		private void RefreshSelectedSettlement()
		{
			SimulationEntityGUID settlementGuid = FindSelectedSettlementGuid();
			int currentPinCacheCount = CurrentPinCacheCount;
			for (int i = 0; i < currentPinCacheCount; i++)
			{
				ref PinCache pinCache = ref GetPinCache(GetPinCacheIndex(i));
				if (pinCache.PinIndex >= 0)
				{
					AbstractSettlementPin abstractSettlementPin = (AbstractSettlementPin)GetPin(pinCache.PinIndex);
					abstractSettlementPin.SetState(abstractSettlementPin.SettlementGUID == settlementGuid);
				}
			}
		}

		private SimulationEntityGUID FindSelectedSettlementGuid()
		{
			// When the settlement cursor snapshot is disabled or has not yet been refreshed, Zero
			// is returned as the selected GUID.
			if (!Snapshots.SettlementCursorSnapshot.Enabled || !Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return SimulationEntityGUID.Zero;
			}
			return Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
		}
	}
}
