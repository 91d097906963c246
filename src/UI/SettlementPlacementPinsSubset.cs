/*
 * Chooses which valid settlement placement tiles get a pin: the hovered tile when settling there
 * is allowed, plus the best camp placement tiles. All data comes from the settlement placement
 * cursor snapshot, whose changes mark the subset dirty.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class SettlementPlacementPinsSubset : PlacementPinsSubset
    {
        public override bool IsReadyForActivation()
        {
            return Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void RegisterSnapshot()
        {
            Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged += this.Dirtyfy;
        }

        protected override void UnregisterSnapshot()
        {
            Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged -= this.Dirtyfy;
        }

        protected override bool PinMustMeShown(ref Cyrotor.Mercury.Interop.DistrictPlacementEvaluation.ValidTile info)
        {
            // The hovered tile is decided here alone. It shows only when SettleFailure equals None
            // or exactly InCombat; InCombat combined with any other flag fails the equality test
            // and hides the pin.
            if (Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex() == info.TileIndex)
            {
                if (Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.SettleFailure == ArmyActionFailureFlags.None || Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.SettleFailure == ArmyActionFailureFlags.InCombat)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Try to find the tile index in the list that requires the show the pin.
            var placementEvaluation = Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationData;
            // Checks the first NumberOfBestCampPlacementToDisplay entries of the best camp list. A
            // hovered tile that failed above never reaches this loop, even if listed.
            for (int i = 0; i < CampPlacementEvaluation.NumberOfBestCampPlacementToDisplay; i++)
            {
                if (info.TileIndex == placementEvaluation.PlacementEvaluation.BestCampPlacementTileIndexes[i])
                {
                    return true;
                }
            }

            return false;
        }

        protected override void RefreshInfos()
        {
            // Passes the valid tiles with ValidTileCount, so only that many entries are
            // considered.
            SetPresentationInfo(Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.ValidTiles, Mercury.Interop.Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.ValidTileCount);
        }

        protected override int FindHoveredTile()
        {
            // Always reports that no tile is hovered.
            return -1;
        }
    }
}
