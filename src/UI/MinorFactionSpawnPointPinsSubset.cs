/*
 * Shows pins for the local empire's spawn points from the game snapshot, each with a line and
 * offset that scale with the inverse of camera distance. A spawn point is shown only if allocated,
 * on a visible tile, on screen with its line, and not at the battle being viewed through a
 * BattleReportCursor. Game snapshot changes, local empire changes and cursor changes all call
 * Dirtyfy, the last because visibility depends on the current cursor.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class MinorFactionSpawnPointPinsSubset : PinsSubset_Old<SpawnPointInfo>
	{
		[SerializeField]
		private float pinLineHeightFactor = 4500f;

		[SerializeField]
		private float offsetFactor = 1500f;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			// Called once right after subscribing so the first state is handled without waiting
			// for a change event.
			GameSnapshot_PresentationDataChanged();
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			Dirtyfy();
		}

		public override void OnCursorChange(Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			Dirtyfy();
		}

		public override bool IsReadyForActivation()
		{
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override bool PinMustBeShown(SpawnPointInfo presentationInfo, int index)
		{
			if (!presentationInfo.IsAllocated)
			{
				return false;
			}
			int tileIndex = presentationInfo.TileIndex;
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
			{
				return false;
			}
			// While a battle report is open, spawn points on that battle's tile are hidden; a
			// battle with another GUID or no battle at the tile leaves the pin visible.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor)
			{
				PresentationBattle battleAt = Presentation.Presentation.PresentationBattleReportController.GetBattleAt(new WorldPosition(tileIndex));
				BattleReportCursor battleReportCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
				if (battleAt != null && battleAt.BattleGuid == battleReportCursor.BattleGuid)
				{
					return false;
				}
			}
			Vector2 pPinPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;
			float cameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref worldPosition, ref cameraDistance, ref pPinPosition);
			Vector2 pPinWidthHeight = defaultPinWidthAndHeightWithoutLine;
			// For example at a camera distance of 90 the default height grows by 4500 / 90 = 50
			// before the on-screen test.
			pPinWidthHeight.y += pinLineHeightFactor / cameraDistance;
			return PositioningUtils.IsPinInsideScreen(pPinPosition, pPinWidthHeight);
		}

		protected override void RefreshPinPosition(Pin<SpawnPointInfo> pin, int index)
		{
			MinorFactionSpawnPointPin minorFactionSpawnPointPin = (MinorFactionSpawnPointPin)pin;
			int tileIndex = minorFactionSpawnPointPin.PresentationInfoRef.TileIndex;
			Vector2 pPinPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;
			float cameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref worldPosition, ref cameraDistance, ref pPinPosition);
			// Same scheme as the line: 1500 / 90 is about 16.7, added to x and taken from y.
			float offset = offsetFactor / cameraDistance;
			pPinPosition.x += offset;
			pPinPosition.y -= offset;
			minorFactionSpawnPointPin.PinLine.Height = pinLineHeightFactor / cameraDistance;
			minorFactionSpawnPointPin.UITransform.Position2D = pPinPosition;
		}

		protected override int ComputeRowIndex(SpawnPointInfo info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override void Refresh()
		{
			// Uses the local empire's spawn points, which is why a local empire change also calls
			// Dirtyfy.
			SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SpawnPointInfo, false);
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			Dirtyfy();
		}
	}
}
