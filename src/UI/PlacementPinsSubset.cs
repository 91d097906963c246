/*
 * Abstract base that shows a pin with a distance-scaled line for each valid district-placement
 * tile. Subclasses supply the data source, an extra filter and the hovered tile. Start and
 * shutdown call RegisterSnapshot and UnregisterSnapshot, and Refresh calls RefreshInfos and then
 * pushes the hovered tile to each PlacementPin. A tile gets a pin only if it is explored, has at
 * least one gain or loss entry, passes PinMustMeShown, and is on screen with its line included.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class PlacementPinsSubset : PinsSubset_Old<DistrictPlacementEvaluation.ValidTile>
    {
        public const int NumberOfRecommandedPins = 3;

        [SerializeField] private float pinLineHeightFactor = 3500f;

        /// <summary>
        /// Sealed to false, so subclasses cannot make these pins permanently active.
        /// </summary>
        public sealed override bool AlwaysActivated => false;

        public sealed override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            RegisterSnapshot();
        }

        public sealed override void OnPresentationShuttingDown()
        {
            UnregisterSnapshot();
            base.OnPresentationShuttingDown();
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            Dirtyfy();
        }

        protected sealed override bool PinMustBeShown(DistrictPlacementEvaluation.ValidTile validTileInfo, int index)
        {
            // A negative tile index is rejected before the explored lookup is made.
            if (validTileInfo.TileIndex < 0 || !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(validTileInfo.TileIndex))
                return false;

            // A tile with neither losses nor gains is never shown.
            if (validTileInfo.OverallLosses.CountFimsType() == 0 && validTileInfo.OverallGains.CountFimsType() == 0)
            {
                return false;
            }

            // The subclass filter runs only after the shared checks pass.
            if (!PinMustMeShown(ref validTileInfo))
                return false;

            Vector2 screenPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            float distance = 0.0f;
            PositioningUtils.ComputePinPositionData(validTileInfo.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref distance, ref screenPosition);
            Vector2 widthAndHeight = defaultPinWidthAndHeightWithoutLine;
            // Adds the same line height that RefreshPinPosition gives the pin, so the screen test
            // covers pin and line together.
            widthAndHeight.y += pinLineHeightFactor / distance;
            return PositioningUtils.IsPinInsideScreen(screenPosition, widthAndHeight);
        }

        protected sealed override void Refresh()
        {
            RefreshInfos();
            // Runs after RefreshInfos, so the hovered tile is applied once the pin data has been
            // refreshed.
            RefreshCurrentPosition();
        }

        protected sealed override void RefreshPinPosition(Pin<DistrictPlacementEvaluation.ValidTile> pin, int index)
        {
            PlacementPin districtPin = (PlacementPin) pin;
            Vector2 screenPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            float distance = 0.0f;
            PositioningUtils.ComputePinPositionData(districtPin.PresentationInfoRef.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref distance, ref screenPosition);
            districtPin.PinLine.Height = pinLineHeightFactor / distance;
            districtPin.UITransform.Position2D = screenPosition;
        }

        protected sealed override int ComputeRowIndex(DistrictPlacementEvaluation.ValidTile info, int index)
        {
            return WorldPosition.RowFromTileIndex(info.TileIndex);
        }

        private void RefreshCurrentPosition()
        {
            // The subclass's hovered tile goes to every PlacementPin, and other entries are
            // skipped.
            int tileAtHoveredPosition = FindHoveredTile();

            int pinCount = pins.Count;
            for (int i = 0; i < pinCount; i++)
            {
                if (pins.Data[i] is PlacementPin pinCandidate)
                {
                    pinCandidate.RefreshCurrentPosition(tileAtHoveredPosition);
                }
            }
        }

        protected abstract void RegisterSnapshot();
        protected abstract void UnregisterSnapshot();
        protected abstract bool PinMustMeShown(ref DistrictPlacementEvaluation.ValidTile info);
        protected abstract void RefreshInfos();

        protected abstract int FindHoveredTile();
    }
}
