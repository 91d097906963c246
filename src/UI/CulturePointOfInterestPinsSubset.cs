/*
 * Pins the points of interest that the society cursor snapshot lists for the selected belief. Each
 * point is placed on, and tested against, its own TileIndex. Changes to the society cursor data
 * call Refresh directly instead of Dirtyfy, so SetPresentationInfo runs as soon as the snapshot
 * changes.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using System.Collections;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI.Helpers;
    using UnityEngine;

    /// <summary>
    /// Pins which contains the <see cref="SocietyCursorSnapshot.Data.PointOfInterest">points of interests</see> considering the selected belief.
    /// </summary>
    [Serializable]
    public class CulturePointOfInterestPinsSubset : PinsSubset_Old<SocietyCursorSnapshot.Data.PointOfInterest>
    {
        #region PinsSubset_Old<PointOfInterest> overrides

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Snapshots.SocietyCursorSnapshot.PresentationDataChanged += Refresh;
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.SocietyCursorSnapshot.PresentationDataChanged -= Refresh;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            // Unlike the influence subset, this does not wait for the territory graph, because
            // every position comes straight from a tile index.
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.SocietyCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override bool PinMustBeShown(SocietyCursorSnapshot.Data.PointOfInterest presentationInfo, int index)
        {
            // A point is hidden only when both fog-of-war flags are on and its tile is unexplored.
            if (Snapshots.GameSnapshot.PresentationData.IsGameplayFogOfWarEnabled && Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled && !Presentation.PresentationVisibilityController.IsTileExplored(presentationInfo.TileIndex))
            {
                return false;
            }

            Vector2 position = PositioningUtils.ComputeScreenPosition(presentationInfo.TileIndex, CameraGraphicService.Camera);

            return PositioningUtils.IsPinInsideScreen(position, PinWidthHeight);
        }

        protected override void RefreshPinPosition(Pin<SocietyCursorSnapshot.Data.PointOfInterest> pin, int index)
        {
            // Reads the tile from the pin's bound info, so the index argument is not needed here.
            pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(pin.PresentationInfo.TileIndex, CameraGraphicService.Camera);
        }

        protected override int ComputeRowIndex(SocietyCursorSnapshot.Data.PointOfInterest info, int index)
        {
            // The row comes from the point's own tile, the same tile used to place the pin.
            return WorldPosition.RowFromTileIndex(info.TileIndex);
        }

        protected override void Refresh()
        {
            SetPresentationInfo(Snapshots.SocietyCursorSnapshot.PresentationData.PointsOfInterest, int.MaxValue);
        }

        #endregion
    }
}
