/*
 * Drives district placement pins from the district placement cursor snapshot: the valid tiles of
 * its placement evaluation are presented, tiles of tier 3 or higher appear only under the
 * highlighted position, and the hovered tile is read from the evaluation's current position index.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class DistrictPlacementPinsSubset : PlacementPinsSubset
	{
		public override bool IsReadyForActivation()
		{
			return Snapshots.DistrictPlacementCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged += Dirtyfy;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged -= Dirtyfy;
		}

		protected override bool PinMustMeShown(ref DistrictPlacementEvaluation.ValidTile info)
		{
			// For example a tier 3 tile at index 40 is hidden while the cursor highlights tile 41
			// and shown once it highlights 40.
			if (info.FimsTier >= 3)
			{
				WorldPosition currentHighlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
				if (currentHighlightedPosition.ToTileIndex() != info.TileIndex)
				{
					return false;
				}
			}
			return true;
		}

		protected override void RefreshInfos()
		{
			SetPresentationInfo(Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation.ValidTiles, Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation.ValidTileCount);
		}

		protected override int FindHoveredTile()
		{
			ref readonly DistrictPlacementEvaluation placementEvaluation = ref Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation;
			int currentPositionIndex = placementEvaluation.CurrentPositionIndex;
			// CurrentPositionIndex indexes ValidTiles, so it is translated to a tile index; -1
			// means no hovered tile.
			if (currentPositionIndex >= 0 && placementEvaluation.ValidTiles != null)
			{
				return placementEvaluation.ValidTiles[currentPositionIndex].TileIndex;
			}
			return -1;
		}
	}
}
