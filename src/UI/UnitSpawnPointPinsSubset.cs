/*
 * Shows pins for the unit spawn points of the settlement in the settlement cursor snapshot, and
 * marks the selected spawn. Pins appear only while a settlement cursor shows a local-empire
 * settlement that is not under attack, for spawn types with more than one point and available
 * units. Snapshot changes mark the subset dirty, after which Refresh reloads the spawn list and
 * reapplies selection; cursor changes reload the list immediately.
 */
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[System.Serializable]
	public class UnitSpawnPointPinsSubset : PinsSubset_Old<UnitSpawnInfo>
	{
		[SerializeField]
		private float pinLineHeightFactor = 4500f;

		[SerializeField]
		private float offsetFactor = 1500f;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += SettlementCursorSnapshot_PresentationDataChanged;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= SettlementCursorSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			Dirtyfy();
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			ref readonly SettlementCursorSnapshot.SpawnInfoCollection spawnInfoCollection = ref Snapshots.SettlementCursorSnapshot.PresentationData.UnitSpawnInfos;
			SetPresentationInfo(spawnInfoCollection.UnitSpawnInfos, spawnInfoCollection.Count);
			// Selection is reset here only for cursors outside these three; since the settlement
			// cursor is then not active, every pin is deselected.
			if (!(cursor is SettlementCursor) && !(cursor is DistrictPlacementCursor) && !(cursor is TerritoryAttachmentCursor))
			{
				RefreshSelectedUnitSpawns();
			}
		}

		public override bool IsReadyForActivation()
		{
			if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			return true;
		}

		protected override bool PinMustBeShown(UnitSpawnInfo presentationInfo, int index)
		{
			int cellIndex;
			Vector2 bottomLeftScreenPosition;
			Vector3 position;
			float lossyScale;
			Vector2 screenSizeWithMargins;
			if (!presentationInfo.WorldPosition.IsWorldPositionValid())
			{
				return false;
			}
			// AI and landing spawns never get pins.
			if (presentationInfo.SpawnType == UnitSpawnType.AI || presentationInfo.SpawnType == UnitSpawnType.Landing)
			{
				return false;
			}
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor)
			{
				ref readonly SettlementCursorSnapshot.Data presentationData = ref Snapshots.SettlementCursorSnapshot.PresentationData;
				if (presentationData.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					return false;
				}
				if (presentationData.CityFlags.HasFlag(SettlementInfo.Flags.UnderAttack))
				{
					return false;
				}
				// Both arrays are indexed by spawn type, so they must cover every type; a type
				// with one or no spawn points shows no pin.
				if (presentationData.UnitSpawnCountPerType[(int)presentationInfo.SpawnType] <= 1)
				{
					return false;
				}
				if (!presentationData.HasAvailableUnitPerSpawnType[(int)presentationInfo.SpawnType])
				{
					return false;
				}
			}
			else
			{
				// Any cursor other than the settlement cursor hides every spawn pin.
				return false;
			}
			cellIndex = presentationInfo.WorldPosition.ToTileIndex();
			// Tiles not visible to the local presentation are hidden before the more costly screen
			// culling.
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(cellIndex))
			{
				return false;
			}
			bottomLeftScreenPosition = Vector2.zero;
			position = Vector3.zero;
			lossyScale = 0f;
			PositioningUtils.ComputePinPositionData(cellIndex, CameraGraphicService.Camera, ref position, ref lossyScale, ref bottomLeftScreenPosition);
			screenSizeWithMargins = defaultPinWidthAndHeightWithoutLine;
			// The height margin matches the scaled pin line so pins whose line is still on screen
			// stay shown.
			screenSizeWithMargins.y += pinLineHeightFactor / lossyScale;
			return PositioningUtils.IsPinInsideScreen(bottomLeftScreenPosition, screenSizeWithMargins);
		}

		protected override void RefreshPinPosition(Pin<UnitSpawnInfo> pin, int index)
		{
			UnitSpawnPointPin unitSpawnPointPin = (UnitSpawnPointPin)pin;
			Vector2 bottomLeftScreenPosition = Vector2.zero;
			Vector3 position = Vector3.zero;
			float lossyScale = 0f;
			PositioningUtils.ComputePinPositionData(pin.PresentationInfoRef.WorldPosition.ToTileIndex(), CameraGraphicService.Camera, ref position, ref lossyScale, ref bottomLeftScreenPosition);
			// One scaled offset shifts both axes; at lossy scale 3 the offset is 500 and the line
			// height is 1500.
			float offset = offsetFactor / lossyScale;
			bottomLeftScreenPosition.x += offset;
			bottomLeftScreenPosition.y -= offset;
			unitSpawnPointPin.PinLine.Height = pinLineHeightFactor / lossyScale;
			// The transform height is copied from the pin group on each position refresh so the
			// layout tracks the group's current size.
			unitSpawnPointPin.UITransform.Height = unitSpawnPointPin.PinGroup.Height;
			unitSpawnPointPin.UITransform.Position2D = bottomLeftScreenPosition;
		}

		protected override int ComputeRowIndex(UnitSpawnInfo info, int index)
		{
			return info.WorldPosition.Row;
		}

		protected override void Refresh()
		{
			ref readonly SettlementCursorSnapshot.SpawnInfoCollection spawnInfoCollection = ref Snapshots.SettlementCursorSnapshot.PresentationData.UnitSpawnInfos;
			SetPresentationInfo(spawnInfoCollection.UnitSpawnInfos, spawnInfoCollection.Count);
			RefreshSelectedUnitSpawns();
		}

		private void RefreshSelectedUnitSpawns()
		{
			bool isSettlementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor;
			for (int i = 0; i < pins.Count; i++)
			{
				// Skips entries that are not spawn point pins and pin objects that Unity has
				// destroyed.
				if (pins.Data[i] is UnitSpawnPointPin unitSpawnPointPin && !(unitSpawnPointPin == null))
				{
					// Only the settlement cursor can show a selected spawn; under any other cursor
					// every pin is deselected.
					if (isSettlementCursor && unitSpawnPointPin.PresentationInfo.IsSelected)
					{
						unitSpawnPointPin.SelectUnitSpawn(true);
					}
					else
					{
						unitSpawnPointPin.SelectUnitSpawn(false);
					}
				}
			}
		}

		private void SettlementCursorSnapshot_PresentationDataChanged()
		{
			// Any settlement cursor data change marks the subset dirty rather than rebuilding at
			// once.
			Dirtyfy();
		}
	}
}
