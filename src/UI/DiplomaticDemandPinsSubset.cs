/*
 * Pins the ongoing demands of both empires in the relation open in the diplomatic cursor. Refresh
 * rebuilds a cached list only when the empire pair or the newest demand frame changes. It resends
 * the list when that happens or when the selected demand changes. Deactivating resets the trackers
 * so the next Refresh after reactivation always compares as changed. Each pin's Switch event is
 * attached on load and detached before unload, and switching a pin changes the cursor's selected
 * demand.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI.Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Pins which contains the <see cref="DiplomaticDemandInfo"> diplomatic demands</see> of the considered empire (which can be yours or the other).
    /// </summary>
    [Serializable]
    public class DiplomaticDemandPinsSubset : PinsSubset_Old<DiplomaticDemandInfo>
    {
        #region Fields

        /// <summary>
        /// Filled with the local empire's ongoing demands first, then the other empire's, each in
        /// DemandIndexes order. Pin_Switch scans it in that order.
        /// </summary>
        private List<DiplomaticDemandInfo> allDiplomaticDemandInfo = new List<DiplomaticDemandInfo>();
        /// <summary>
        /// These trackers start at -1, and OnDeactivated sets them back to -1, so any other
        /// snapshot value counts as a change on the first Refresh.
        /// </summary>
        private int lastMyEmpireIndex = -1;
        private int lastOtherEmpireIndex = -1;
        private int lastDemandFrame = -1;
        private int lastSelectedDemandEmpireIndex = -1;
        private int lastSelectedDemandIndex = -1;

        #endregion

        #region PinsSubset_Old<DiplomaticDemandInfo> Overrides

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += Dirtyfy;
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= Dirtyfy;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            return Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnDeactivated()
        {
            this.lastMyEmpireIndex = -1;
            this.lastOtherEmpireIndex = -1;
            this.lastDemandFrame = -1;
            this.lastSelectedDemandEmpireIndex = -1;
            this.lastSelectedDemandIndex = -1;

            base.OnDeactivated();
        }

        protected override void PostLoadPin(Pin<DiplomaticDemandInfo> pin)
        {
            base.PostLoadPin(pin);
            ((DiplomaticDemandPin)pin).Switch += Pin_Switch;
        }

        protected override void PreUnloadPin(Pin<DiplomaticDemandInfo> pin)
        {
            ((DiplomaticDemandPin)pin).Switch -= Pin_Switch;
            base.PreUnloadPin(pin);
        }

        protected override void OnPinRefreshed(Pin<DiplomaticDemandInfo> pin)
        {
            base.OnPinRefreshed(pin);
            // The selected demand is matched by both pool allocation index and owning empire.
            // Moving that pin to the last sibling draws it above pins that overlap it.
            if (pin.PresentationInfo.PoolAllocationIndex == Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex && pin.PresentationInfo.MyEmpireIndex == Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandEmpireIndex)
            {
                pin.transform.SetAsLastSibling();
            }
        }

        protected override void Refresh()
        {
            int myEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.MyEmpireIndex;
            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            // Takes the later of the two sides' frames. For example, local 120 and other 95 give
            // 120, and if the other side moves to 130 the value differs and the list is rebuilt.
            int demandFrame = Mathf.Max(Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalDemandInfo.Frame, Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherDemandInfo.Frame);

            int selectedDemandEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandEmpireIndex;
            int selectedDemandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex;

            bool demandsChanged = myEmpireIndex != this.lastMyEmpireIndex ||
                otherEmpireIndex != this.lastOtherEmpireIndex ||
                this.lastDemandFrame != demandFrame;
            bool selectedDemandChanged = selectedDemandEmpireIndex != this.lastSelectedDemandEmpireIndex ||
                selectedDemandIndex != this.lastSelectedDemandIndex;

            if (demandsChanged)
            {
                this.allDiplomaticDemandInfo.Clear();

                int localDemandCount = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalOnGoingDemands.DemandIndexesCount;
                for (int i = 0; i < localDemandCount; ++i)
                {
                    int localDemandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalOnGoingDemands.DemandIndexes[i];
                    ref DiplomaticDemandInfo diplomaticDemandInfo = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalDemandInfo.Data[localDemandIndex];
                    this.allDiplomaticDemandInfo.Add(diplomaticDemandInfo);
                }

                int otherDemandCount = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherOnGoingDemands.DemandIndexesCount;
                for (int i = 0; i < otherDemandCount; ++i)
                {
                    int otherDemandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherOnGoingDemands.DemandIndexes[i];
                    ref DiplomaticDemandInfo diplomaticDemandInfo = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherDemandInfo.Data[otherDemandIndex];
                    this.allDiplomaticDemandInfo.Add(diplomaticDemandInfo);
                }

                this.lastMyEmpireIndex = myEmpireIndex;
                this.lastOtherEmpireIndex = otherEmpireIndex;
                this.lastDemandFrame = demandFrame;
            }

            // A selection change only updates the trackers. The cached list is not rebuilt, but it
            // is still resent below.
            if (selectedDemandChanged)
            {
                this.lastSelectedDemandEmpireIndex = selectedDemandEmpireIndex;
                this.lastSelectedDemandIndex = selectedDemandIndex;
            }

            if (demandsChanged || selectedDemandChanged)
            {
                SetPresentationInfo(this.allDiplomaticDemandInfo, int.MaxValue);
            }
        }

        protected override int ComputeRowIndex(DiplomaticDemandInfo info, int index)
        {
            return WorldPosition.RowFromTileIndex(FindTileIndex(ref info, index));
        }

        protected override bool PinMustBeShown(DiplomaticDemandInfo info, int index)
        {
            int tileIndex = FindTileIndex(ref info, index);
            if (tileIndex < 0)
            {
                return false;
            }

            Vector2 position = PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);

            return PositioningUtils.IsPinInsideScreen(position, defaultPinWidthAndHeightWithoutLine);
        }

        protected override void RefreshPinPosition(Pin<DiplomaticDemandInfo> pin, int index)
        {
            int tileIndex = FindTileIndex(ref pin.PresentationInfoRef, index);
            pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);
        }
        
        private int FindTileIndex(ref DiplomaticDemandInfo info, int infoIndex)
        {
            // Assumes the pin at infoIndex lines up with this info. The pin's stored tile is
            // reused only when that pin is bound to the same demand. Otherwise the tile is
            // computed from the demand itself.
            if (this.pins.Data[infoIndex] is DiplomaticDemandPin pin && pin != null && pin.IsBoundTo(info))
            {
                return pin.TileIndex;
            }

            return Utils.GameUtils.Diplomacy.FindDemandTileIndex(ref info);
        }

        private void Pin_Switch(DiplomaticDemandPin pin)
        {
            // Switching a pin on selects its demand in a new diplomatic cursor and keeps the same
            // other empire.
            if (pin.State)
            {
                Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticDemandSelection()
                {
                    EmpireIndex = pin.PresentationInfo.MyEmpireIndex,
                    DemandIndex = pin.PresentationInfo.PoolAllocationIndex
                });
                return;
            }

            // Switching a pin off looks for a different demand (different pool allocation index or
            // empire) that targets the same tile, and selects the first one found in list order.
            // This moves the selection among demands that share a tile.
            DiplomaticDemandInfo presentationInfo = pin.PresentationInfo;
            int presentationPoolAllocationIndex = presentationInfo.PoolAllocationIndex;
            int presentationMyEmpireIndex = presentationInfo.MyEmpireIndex;
            int presentationPinTargetTile = Utils.GameUtils.Diplomacy.FindDemandTileIndex(ref presentationInfo);
            int total = this.allDiplomaticDemandInfo.Count;
            for (int i = 0; i < total; ++i)
            {
                DiplomaticDemandInfo pinPresentationInfo = this.allDiplomaticDemandInfo[i];
                int pinTargetTile = Utils.GameUtils.Diplomacy.FindDemandTileIndex(ref pinPresentationInfo);
                if (pinPresentationInfo.PoolAllocationIndex != presentationPoolAllocationIndex || pinPresentationInfo.MyEmpireIndex != presentationMyEmpireIndex)
                {
                    if (pinTargetTile == presentationPinTargetTile)
                    {
                        Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticDemandSelection()
                        {
                            EmpireIndex = pinPresentationInfo.MyEmpireIndex,
                            DemandIndex = pinPresentationInfo.PoolAllocationIndex
                        });
                        return;
                    }
                }
            }

            // The pin is the only one having this tile, so do not try to find another pin associated to pinTargetTile.
            Presentation.PresentationCursorController.CurrentCursor.Back();
        }

        #endregion
    }
}
