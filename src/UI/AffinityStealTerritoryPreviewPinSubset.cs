/*
 * Shows a preview pin on the tile highlighted by the steal territory cursor, taken from the steal
 * territory cursor snapshot. The subset stays inactive until that snapshot has been refreshed
 * once. Both cursor moves and snapshot changes mark it dirty, so the pin follows the highlighted
 * tile. PinMustBeShown keeps only an explored, highlighted tile whose pin and line fit on screen.
 * RefreshPinPosition places the pin and sizes its line from the camera distance. Here handlers are
 * added before the base start and removed after the base shutdown.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Missions;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AffinityStealTerritoryPreviewPinSubset : PinsSubset_Old<StealTerritoryInfoPreview>
	{
		[SerializeField]
		private float pinLineHeightFactor = 3500f;

		public override bool AlwaysActivated => false;

		public override bool IsReadyForActivation()
		{
			return Snapshots.StealTerritoryCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		public override IEnumerator OnPresentationStarted()
		{
			// Handlers are attached before the base start runs, so a cursor move during start
			// already marks the subset dirty.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged += OnCursorPositionChanged;
			Snapshots.StealTerritoryCursorSnapshot.PresentationDataChanged += Dirtyfy;
			yield return base.OnPresentationStarted();
		}

		public override void OnPresentationShuttingDown()
		{
			// The base shutdown runs first; the handlers are detached afterwards, in reverse order
			// of attachment.
			base.OnPresentationShuttingDown();
			Snapshots.StealTerritoryCursorSnapshot.PresentationDataChanged -= Dirtyfy;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged -= OnCursorPositionChanged;
		}

		protected override int ComputeRowIndex(StealTerritoryInfoPreview info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override bool PinMustBeShown(StealTerritoryInfoPreview info, int index)
		{
			int tileIndex = info.TileIndex;
			// The negative check short-circuits so IsTileExplored never receives a negative index.
			if (tileIndex < 0 || !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
			{
				return false;
			}
			// Only the entry on the currently highlighted tile can pass, e.g. highlighted tile 812
			// rejects an entry on tile 813.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex() != tileIndex)
			{
				return false;
			}
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			Vector2 widthAndHeight = defaultPinWidthAndHeightWithoutLine;
			// The line length is added to the default height before the screen test, keeping it in
			// step with RefreshPinPosition.
			widthAndHeight.y += pinLineHeightFactor / pivotToCameraDistance;
			return PositioningUtils.IsPinInsideScreen(position, widthAndHeight);
		}

		protected override void Refresh()
		{
			SetPresentationInfo(Snapshots.StealTerritoryCursorSnapshot.PresentationData.StealTerritoryInfo, int.MaxValue);
		}

		protected override void RefreshPinPosition(Pin<StealTerritoryInfoPreview> pin, int index)
		{
			AffinityStealTerritoryPreviewPin affinityStealTerritoryPreviewPin = (AffinityStealTerritoryPreviewPin)pin;
			int tileIndex = affinityStealTerritoryPreviewPin.PresentationInfoRef.TileIndex;
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			// Same factor-over-distance formula as the visibility check, so the drawn line matches
			// what was tested.
			affinityStealTerritoryPreviewPin.PinLine.Height = pinLineHeightFactor / pivotToCameraDistance;
			affinityStealTerritoryPreviewPin.UITransform.Position2D = position;
		}

		private void OnCursorPositionChanged(WorldPosition oldPosition, WorldPosition newPosition)
		{
			// Both positions are ignored; any move just marks the subset dirty so PinMustBeShown
			// re-reads the highlighted tile.
			Dirtyfy();
		}
	}
}
