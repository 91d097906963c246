/*
 * Shows pins over squadrons from the game snapshot's SquadronInfo, highlights the squadron chosen
 * by the squadron cursor, and lends pooled pustule items to pins. Game snapshot and local empire
 * changes mark the subset dirty for a full refresh. Squadron cursor changes, and cursor switches
 * away from the squadron cursor, only recompute selection flags on existing pins. Positions are
 * refreshed even when the camera is still, because a carried squadron's pin follows its carrier
 * army's pawn. The pustule pool is loaded in DoPostLoad and unloaded in PreUnload.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class SquadronPinsSubset : PinsSubset_Old<SquadronInfo>
    {
        /// <summary>
        /// Number of pustule items reserved during DoPostLoad.
        /// </summary>
        public static readonly int PreInstantiatePustuleSquadronItemsCount = 4;

        /// <summary>
        /// Horizontal shift when the squadron is on a carrier or an army is on its tile, divided by
        /// camera distance.
        /// </summary>
        [SerializeField]
        private float xOffsetIfOtherPinPresent = 1500.0f;
        /// <summary>
        /// Vertical offset numerator divided by distance; the default zero gives no vertical shift.
        /// </summary>
        [SerializeField]
        private float yPinOffsetFactor = 0.0f;
        /// <summary>
        /// Line height numerator, height = factor / distance; e.g. 4500 at distance 90 gives 50.
        /// </summary>
        [SerializeField]
        private float pinLineHeightFactor = 4500.0f;
        [SerializeField]
        private UITransform pustulePoolTransform;
        [SerializeField]
        private PrefabReference pustulePrefab;
        private Pool<MilitaryForcePin_PustuleItem> pustuleItemsPool;

        protected override bool RefreshEvenIfCameraNotMoving => true;

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Snapshots.GameSnapshot.PresentationDataChanged += this.Dirtyfy;
            Snapshots.SquadronCursorSnapshot.PresentationDataChanged += this.SquadronCursorSnapshot_PresentationDataChanged;
            // Marks dirty right away, so the first refresh does not wait for a snapshot change.
            this.Dirtyfy();
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.GameSnapshot.PresentationDataChanged -= this.Dirtyfy;
            Snapshots.SquadronCursorSnapshot.PresentationDataChanged -= this.SquadronCursorSnapshot_PresentationDataChanged;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            Dirtyfy();
        }

        public override void OnCursorChange(Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);
            // While the squadron cursor is current, selection flags are updated by the cursor
            // snapshot handler instead of here.
            if (Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Presentation.SquadronCursor)
            {
                return;
            }

            this.RefreshSelectedSquadron();
        }

        /// <summary>
        /// Unlike the ransack reward items, reparenting here does not call Show.
        /// </summary>
        internal MilitaryForcePin_PustuleItem GetOrCreatePustuleItem(UITransform parent)
        {
            var item = this.pustuleItemsPool.GetOrCreateItem();
            if (item.UITransform.Parent != parent)
            {
                item.transform.SetParent(parent.transform);
            }
            return item;
        }

        /// <summary>
        /// Unbinds and pools the item, then parks it back under the pustule pool transform.
        /// </summary>
        internal void ReleasePustuleItem(MilitaryForcePin_PustuleItem item)
        {
            item.Unbind();
            this.pustuleItemsPool.ReleaseItem(item);
            item.transform.SetParent(this.pustulePoolTransform.transform);
        }

        #region implementation
        protected override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();
            this.pustuleItemsPool.Load(this.pustulePoolTransform, this.pustulePrefab);
            yield return this.pustuleItemsPool.DoReserveItems(PreInstantiatePustuleSquadronItemsCount);
        }

        protected override void PreUnload()
        {
            this.pustuleItemsPool.Unload();
            base.PreUnload();
        }

        protected override bool PinMustBeShown(SquadronInfo presentationInfo, int index)
        {
            // An entry with a zero GUID is rejected.
            if (presentationInfo.SimulationEntityGUID == SimulationEntityGUID.Zero.Data)
            {
                return false;
            }

            // The presentation squadron must exist, be ready and not be locked by a battle.
            var squadron = Mercury.Presentation.Presentation.PresentationEntityFactoryController.GetSquadron(presentationInfo.SimulationEntityGUID);
            if (squadron == null)
            {
                return false;
            }
            if (squadron.IsReady == false)
            {
                return false;
            }

            if (squadron.IsLockedByBattle)
            {
                return false;
            }

            var tileIndex = presentationInfo.TileIndex;
            if (!Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
            {
                return false;
            }

            var pawnScreenPosition = Vector2.zero;
            var worldPosition = Vector3.zero;
            var distance = 0f;

            // Fills the tile's world position, camera distance and screen position. The bounds
            // then grow by the line height so a pin whose line reaches into view still counts.
            PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref worldPosition, ref distance, ref pawnScreenPosition);
            var bounds = this.defaultPinWidthAndHeightWithoutLine;
            bounds.y += this.pinLineHeightFactor / distance;

            return PositioningUtils.IsPinInsideScreen(pawnScreenPosition, bounds);
        }

        protected override void RefreshPinPosition(Pin<SquadronInfo> pin, int index)
        {
            var myPin = (SquadronPin)pin;

            ref var squadronInfo = ref myPin.PresentationInfoRef;
            int tileIndex = squadronInfo.TileIndex;

            var focusPosition = Vector3.zero;

            // A squadron on a carrier is anchored to the carrier army's pawn through ArmyInfo at
            // AircraftCarrierArmyIndex. Otherwise it is anchored to its tile's world position.
            if (squadronInfo.AircraftCarrierArmyIndex >= 0)
            {
                ref var armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[squadronInfo.AircraftCarrierArmyIndex];
                var army = Mercury.Presentation.Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                focusPosition = PositioningUtils.ComputePawnsPinPosition(army);
            }
            else
            {
                focusPosition = PositioningUtils.ComputeWorldPosition(tileIndex);
            }

            var camera = CameraGraphicService.Camera;
            // Distance is measured from the chosen focus point, which may be the carrier pawn
            // rather than the tile.
            var distance = Vector3.Distance(focusPosition, camera.transform.position);
            var offsetForPosition = new Vector2(0.0f, this.yPinOffsetFactor / distance);

            //If another pin is present, apply an offset.
            if (squadronInfo.AircraftCarrierArmyIndex >= 0 || Snapshots.GameSnapshot.PresentationData.GetIndexForArmyAt(tileIndex) >= 0)
            {
                // Applies when the squadron is carried or an army stands on its tile; e.g. 1500 /
                // 100 = 15 units right.
                offsetForPosition.x += this.xOffsetIfOtherPinPresent / distance;
            }

            var screenPosition = PositioningUtils.ComputeScreenPosition(ref focusPosition, camera);

            // Position and line height both use the same focus-based distance.
            myPin.UITransform.Position2D = screenPosition + offsetForPosition;
            myPin.PinLine.Height = this.pinLineHeightFactor / distance;
        }

        protected override int ComputeRowIndex(SquadronInfo info, int index)
        {
            return WorldPosition.RowFromTileIndex(info.TileIndex);
        }

        protected override void Refresh()
        {
            SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.SquadronInfo, false);
            // Reapplies selection flags after new squadron data has been set.
            RefreshSelectedSquadron();
        }

        protected override void OnPinShown(Pin<SquadronInfo> pin, bool instant)
        {
            base.OnPinShown(pin, instant);
            SquadronPin squadronPin = (SquadronPin)pin;
            // A pin that becomes visible takes its selection from the current cursor state.
            squadronPin.SetSelected(squadronPin.PresentationInfoRef.SimulationEntityGUID == FindSelectedSquadronGuid());
        }

        protected override void OnPinHidden(Pin<SquadronInfo> pin, bool instant)
        {
            base.OnPinHidden(pin, instant);
            SquadronPin squadronPin = (SquadronPin)pin;
            // Clears selection on hide, so a pin shown later does not keep a stale highlight.
            squadronPin.SetSelected(false);
        }
        #endregion

        /// <summary>
        /// Returns zero when the squadron cursor is disabled or not yet refreshed. No shown pin
        /// matches zero, because PinMustBeShown rejects zero GUIDs.
        /// </summary>
        private SimulationEntityGUID FindSelectedSquadronGuid()
        {
            if (!Snapshots.SquadronCursorSnapshot.Enabled || !Snapshots.SquadronCursorSnapshot.HasBeenRefreshedSinceStarted)
            {
                return SimulationEntityGUID.Zero;
            }

            return Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID;
        }

        /// <summary>
        /// Applies the same selection rule as FindSelectedSquadronGuid to every entry up to the pin
        /// count, skipping entries that are not SquadronPin.
        /// </summary>
        private void RefreshSelectedSquadron()
        {
            var selectedGuid = SimulationEntityGUID.Zero;
            if (Snapshots.SquadronCursorSnapshot.Enabled && Snapshots.SquadronCursorSnapshot.HasBeenRefreshedSinceStarted)
            {
                selectedGuid = Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID;
            }

            var currentCount = this.pins.Count;
            for (int i = 0; i < currentCount; i++)
            {
                if (this.pins.Data[i] is SquadronPin squadronPin)
                {
                    var guid = squadronPin.PresentationInfoRef.SimulationEntityGUID;
                    squadronPin.SetSelected(guid == selectedGuid);
                }
            }
        }
        #region Events from presentation
        /// <summary>
        /// Only selection changes here; no dirty mark or repositioning happens.
        /// </summary>
        private void SquadronCursorSnapshot_PresentationDataChanged()
        {
            RefreshSelectedSquadron();
        }
        #endregion
    }
}
