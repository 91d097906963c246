/*
 * Base for pin subsets that show administrative centers, built on PinsSubset_Old over
 * AdministrativeCenterInfo entries. Derived classes supply snapshot registration, an extra display
 * filter and the info refresh, and this class ties snapshot registration to the presentation
 * lifecycle. A pin is kept only for a typed center with a positive guid on an explored tile,
 * outside the battle of a battle-report cursor, accepted by the derived filter, and whose box
 * including its line lies on screen.
 */
#region

using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI {
    public abstract class AbstractAdministrativeCenterPinsSubset : PinsSubset_Old<AdministrativeCenterInfo> {
        /// <summary>
        /// Numerator of the pin line height, so the line shrinks as the pin scale grows: 3500 / 7
        /// gives 500.
        /// </summary>
        [SerializeField]
        private float pinLineHeightFactor = 3500f;

        protected abstract void RegisterSnapshot();
        protected abstract void UnregisterSnapshot();
        /// <summary>
        /// The info arrives by ref to a local copy, so a change made here affects the tile used by
        /// the screen test that follows but not the caller's entry.
        /// </summary>
        protected abstract bool SpecificPinMustBeShown(ref AdministrativeCenterInfo administrativeCenterInfo);
        protected abstract void RefreshInfos(bool force = false);

        /// <summary>
        /// The snapshot is registered only after the base start sequence has completed.
        /// </summary>
        public sealed override IEnumerator OnPresentationStarted() {
            yield return base.OnPresentationStarted();

            this.RegisterSnapshot();
        }

        /// <summary>
        /// Unregisters before the base shutdown runs, the reverse of the start order.
        /// </summary>
        public sealed override void OnPresentationShuttingDown() {
            this.UnregisterSnapshot();

            base.OnPresentationShuttingDown();
        }

        public override void OnLocalEmpireChange(int localEmpireIndex) {
            base.OnLocalEmpireChange(localEmpireIndex);

            this.Dirtyfy();
        }

        protected sealed override bool PinMustBeShown(AdministrativeCenterInfo administrativeCenterInfo, int index) {
            if (administrativeCenterInfo.Type == AdministrativeCenterType.None ||
                administrativeCenterInfo.SimulationEntityGuid <= 0ul) {
                return false;
            }

            // A negative tile index is rejected before the explored-tile query is made.
            if (administrativeCenterInfo.TileIndex < 0 ||
                !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(administrativeCenterInfo.TileIndex)) {
                return false;
            }

            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor &&
                battleReportCursor.IsTileIndexWithinBattle(administrativeCenterInfo.TileIndex)) {
                return false;
            }

            if (this.SpecificPinMustBeShown(ref administrativeCenterInfo) == false) {
                return false;
            }

            var pinScreenPosition = Vector2.zero;
            var worldPosition = Vector3.zero;
            var pinScale = 0.0F;
            PositioningUtils.ComputePinPositionData(administrativeCenterInfo.TileIndex, CameraGraphicService.Camera,
                ref worldPosition, ref pinScale, ref pinScreenPosition);

            // The tested box is the pin size without its line plus the line height at the current
            // scale: with pinScale 5 and the default factor, 700 is added to the height.
            var widthHeight = this.defaultPinWidthAndHeightWithoutLine;
            widthHeight.y += this.pinLineHeightFactor / pinScale;

            return PositioningUtils.IsPinInsideScreen(pinScreenPosition, widthHeight);
        }

        protected sealed override void Refresh() {
            this.RefreshInfos();
        }
        
        protected sealed override void RefreshPinPosition(Pin<AdministrativeCenterInfo> pin, int index) {
            var administrativeCenterPin = (AdministrativeCenterPin) pin;
            var pinScreenPosition = Vector2.zero;
            var worldPosition = Vector3.zero;
            var pinScale = 0.0F;

            PositioningUtils.ComputePinPositionData(administrativeCenterPin.PresentationInfoRef.TileIndex,
                CameraGraphicService.Camera,
                ref worldPosition, ref pinScale, ref pinScreenPosition);

            administrativeCenterPin.PinLine.Height = this.pinLineHeightFactor / pinScale;
            administrativeCenterPin.UITransform.Position2D = pinScreenPosition;
        }

        /// <summary>
        /// The row is derived from the tile index alone.
        /// </summary>
        protected sealed override int ComputeRowIndex(AdministrativeCenterInfo info, int index) {
            return WorldPosition.RowFromTileIndex(info.TileIndex);
        }
    }
}
