/*
 * Shows a pin for each tile that has pings. A nested geoloc controller shows an item for each
 * visible ping whose tile lies off screen. Pin data comes from the ping snapshot's per-tile list,
 * and changes in the ping or diplomatic cursor snapshots call Dirtyfy. A ping counts as visible
 * when its pool allocation index is non-negative and IsPingVisibleBy accepts the local empire's
 * diplomatic summary. The on-screen test then sends it to a pin or to a geoloc. The geoloc
 * controller is set up in DoPostLoad, torn down in PreUnload, and refreshed both after Refresh and
 * after each pin position pass.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using ArrayWithFrame = Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.PingInfo>;

namespace Cyrotor.Mercury.UI
{
    [Serializable]
    public class PingPinsSubset : PinsSubset_Old<PingSnapshot.PingInfoPerTile>
    {
        /// <summary>
        /// Divided by each pin's camera distance to get its stack spacing: 200 at distance 50 gives
        /// 4.
        /// </summary>
        [SerializeField] private float stacksSpacingFactor;
        [SerializeField] private PingPinsSubset.GeolocController geolocs = new PingPinsSubset.GeolocController();

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            // Dirtyfy is subscribed directly as the handler, and the same pair is removed on
            // shutdown.
            Snapshots.PingSnapshot.PresentationDataChanged += Dirtyfy;
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += Dirtyfy;
        }

        public override void OnPresentationShuttingDown()
        {
            SetPresentationInfo((System.Collections.Generic.IList<PingSnapshot.PingInfoPerTile>) null);
            Snapshots.PingSnapshot.PresentationDataChanged -= Dirtyfy;
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= Dirtyfy;
            base.OnPresentationShuttingDown();
        }
        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            Dirtyfy();
        }

        public override bool IsReadyForActivation()
        {
            // Both the ping and game snapshots must have refreshed before pins are built from
            // them.
            return ((Snapshot)Snapshots.PingSnapshot).HasBeenRefreshedSinceStarted && ((Snapshot)Snapshots.GameSnapshot).HasBeenRefreshedSinceStarted;
        }

        protected override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();
            // Runs after the base post-load and hands this subset to the geoloc controller, which
            // reads its camera and default pin size.
            this.geolocs.PostLoad((PingPinsSubset)this);
        }

        protected override void PreUnload()
        {
            // The geoloc controller is released before the base unload, in reverse of DoPostLoad.
            this.geolocs.PreUnload();
            base.PreUnload();
        }

        protected override bool PinMustBeShown(PingSnapshot.PingInfoPerTile info, int index)
        {
            // Tiles with no pings or a negative tile index never get a pin.
            if (info.PingCount <= 0 || info.TileIndex < 0) return false;
            PingSnapshot.Data data = ((Snapshot<PingSnapshot.Data>)Snapshots.PingSnapshot).PresentationData;
            ref DiplomaticEmpireSummary ourDiploInfo =
                ref ((Snapshot<DiplomaticSnapshot.Data>)Snapshots.DiplomaticSnapshot).PresentationData
                .LocalEmpireDiplomaticSummary;
            bool isAPingVisible = false;
            // PingInfoIndexes point into the snapshot's ping array. The scan stops at the first
            // visible ping, and one is enough to show the tile.
            for (int i = 0, pingCount = info.PingCount; i < pingCount; i++)
            {
                int pingIndex = info.PingInfoIndexes[i];
                ref PingInfo pingInfo = ref data.Pings.Data[pingIndex];
                if (pingInfo.PoolAllocationIndex >= 0 && pingInfo.IsPingVisibleBy(ref ourDiploInfo))
                {
                    isAPingVisible = true;
                    break;
                }
            }
            if (!isAPingVisible) return false;
            // The screen test uses the pin size without any line.
            return PositioningUtils.IsPinInsideScreen(PositioningUtils.ComputeScreenPosition(info.TileIndex, CameraGraphicService.Camera), defaultPinWidthAndHeightWithoutLine);
        }

        protected override void RefreshPinPosition(Pin<PingSnapshot.PingInfoPerTile> pin, int index)
        {
            PingPin pingPin = (PingPin) pin;
            Vector2 screenPos = Vector2.zero;
            Vector3 worldPos = Vector3.zero;
            float distance = 0.0f;
            // Fills the world position, camera distance and screen position in one call.
            PositioningUtils.ComputePinPositionData(pingPin.PresentationInfo.TileIndex, CameraGraphicService.Camera,
                ref worldPos, ref distance, ref screenPos);
            pingPin.StackTableSpacing = this.stacksSpacingFactor / distance;
            pingPin.UITransform.Position2D = screenPos;
        }

        protected override int ComputeRowIndex(PingSnapshot.PingInfoPerTile info, int index)
        {
            return WorldPosition.RowFromTileIndex(info.TileIndex);
        }

        protected override void Refresh()
        {
            PingSnapshot.Data presentationData = ((Snapshot<PingSnapshot.Data>) Snapshots.PingSnapshot).PresentationData;
            // Passes the per-tile array with its length, and the frame of the ping array.
            SetPresentationInfo(presentationData.PingPerTile.Data, presentationData.PingPerTile.Length,
                presentationData.Pings.Frame);
            ArrayWithFrame pings = presentationData.Pings;
            Vector2 pinWidthHeight = PinWidthHeight;
            // Copied to a local because it is passed by ref.
            this.geolocs.Refresh(pings.Data, pings.Length, IsHiddenByConfig, ref pinWidthHeight, CameraGraphicService.Camera);
        }

        protected override void OnAllPinsPositionRefreshed()
        {
            base.OnAllPinsPositionRefreshed();
            ArrayWithFrame pings =
                ((Snapshot<PingSnapshot.Data>) Snapshots.PingSnapshot).PresentationData.Pings;
            Vector2 pinWidthHeight = PinWidthHeight;
            // Rerun after positions change, since camera movement can move a ping between on
            // screen (a pin) and off screen (a geoloc).
            this.geolocs.Refresh(pings.Data, pings.Length, IsHiddenByConfig, ref pinWidthHeight, CameraGraphicService.Camera);
        }

        [Serializable]
        public class GeolocController : PinsGeolocController<PingPinsSubset, PingPinGeolocItem, PingInfo>
        {
            protected override bool CanDisplayGeoloc() => true;

            protected override bool IsRelevant(ref PingInfo info, int infoIndex)
            {
                if (info.PoolAllocationIndex < 0) return false;

                ref DiplomaticEmpireSummary localEmpireDiploSummary =
                    ref ((Snapshot<DiplomaticSnapshot.Data>) Snapshots.DiplomaticSnapshot).PresentationData
                    .LocalEmpireDiplomaticSummary;
                if (!info.IsPingVisibleBy(ref localEmpireDiploSummary)) return false;
                // The reverse of the pin test: a ping qualifies for a geoloc only when its pin
                // would be off screen.
                if (PositioningUtils.IsPinInsideScreen(
                        PositioningUtils.ComputeScreenPosition(info.TileIndex, this.PinsSubset.CameraGraphicService.Camera), this.PinsSubset.defaultPinWidthAndHeightWithoutLine)) return false;
                return true;
            }
            
            protected override void BindItem(PingPinGeolocItem item, ref PingInfo info, int infoIndex)
            {
                item.Bind(ref info);
                item.Show(false);
            }

            protected override void RefreshItem(PingPinGeolocItem item, ref PingInfo info, int infoIndex)
            {
                item.Refresh();
            }
        }
    }
}
