/*
 * Builds army pins from the game snapshot's army array. IsDataRelevant drops armies that are
 * hidden, cloaked, under the settlement placement cursor or outside the current battle rules.
 * Placement uses the army's pawns or its tile, with offsets divided by camera distance. The subset
 * also owns pools of pustule and cut-forest items, loaded in DoPostLoad and unloaded in PreUnload,
 * which pins borrow through the public get and release methods. Between presentation start and
 * shutdown it listens to snapshot, cursor, battle preview and battle report events, and turns them
 * into selection updates, per-pin preview calls or forced data refreshes.
 */
using System.Collections;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    using Presentation = Cyrotor.Mercury.Presentation.Presentation;

    [System.Serializable]
    public class ArmyPinsSubset : InfoPinsSubset<ArmyInfo>
    {
        #region Exposed variables

        // Preallocation of item of this type.
        public static readonly int PreInstantiatePustuleArmyItemsCount = 4;

        /// <summary>
        /// The delta y of the line inside the pin (in pixels) ?
        /// </summary>
        [SerializeField] private float yPinLineFactor;

        /// <summary>
        /// The y offset of the pin location ?
        /// </summary>
        [SerializeField] private float yPinOffsetFactor;

        /// <summary>
        /// If another pin is present, the x offset if the army is not in a battle ?
        /// </summary>
        [SerializeField] private float xOffsetIfOtherPinPresent = 1500;

        /// <summary>
        /// The pustule pool.
        /// </summary>
        [Header("Pustules")]
        [SerializeField] private UITransform pustulePoolTransform;

        /// <summary>
        /// The pustule item sample.
        /// </summary>
        [SerializeField] private PrefabReference pustulePrefab;

        /// <summary>
        /// The 3D cutforest pool.
        /// </summary>
        [Header("Cut Forest")]
        [SerializeField] private UITransform cutForestPoolTransform;

        /// <summary>
        /// The 3D cutforest sample.
        /// </summary>
        [SerializeField] private ArmyPin_CutForest cutForestSample;

        #endregion

        #region Private variables

        /// <summary>
        /// Pustule items are lent to pins by GetOrCreatePustuleItem and go back under
        /// pustulePoolTransform when released.
        /// </summary>
        private Pool<MilitaryForcePin_PustuleItem> armyPinPustuleItemsPool;

        /// <summary>
        /// Cut-forest items follow the same lend-and-return cycle and return under
        /// cutForestPoolTransform.
        /// </summary>
        private Pool<ArmyPin_CutForest> cutForestItemsPool;

        #endregion

        #region PinsSubset implementation

        public override bool AlwaysActivated => false;

        public override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();

            // Both pools load after the base post-load, and the reservation coroutine is yielded,
            // so DoPostLoad completes only once the pustule items are reserved.
            this.armyPinPustuleItemsPool.Load(this.pustulePoolTransform, this.pustulePrefab);
            this.cutForestItemsPool.Load(this.cutForestPoolTransform, this.cutForestSample);

            yield return this.armyPinPustuleItemsPool.DoReserveItems(PreInstantiatePustuleArmyItemsCount);
        }

        public override void PreUnload()
        {
            // Pools are unloaded before the base PreUnload, the reverse of the order in
            // DoPostLoad.
            this.armyPinPustuleItemsPool.Unload();
            this.cutForestItemsPool.Unload();

            base.PreUnload();
        }

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Each handler added here is removed in OnPresentationShuttingDown before the base
            // shutdown.
            Snapshots.GameSnapshot.PresentationDataChanged += this.DirtyfyData;
            Snapshots.ArmyCursorSnapshot.PresentationDataChanged += this.ArmyCursorSnapshot_PresentationDataChanged;

            Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged += this.PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;
            Presentation.PresentationCursorController.PositionChanged += this.PresentationCursorController_PositionChanged;
            // A change in the battle collection forces a data refresh, because battle state feeds
            // IsDataRelevant through IsPinShownIfLockedInBattle.
            Presentation.PresentationBattleReportController.BattlesCollectionChanged += this.DirtyfyForceData;
        }

        public override void OnPresentationShuttingDown()
        {
            Presentation.PresentationBattleReportController.BattlesCollectionChanged -= this.DirtyfyForceData;

            Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged -= this.PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;
            Presentation.PresentationCursorController.PositionChanged -= this.PresentationCursorController_PositionChanged;

            Snapshots.GameSnapshot.PresentationDataChanged -= this.DirtyfyData;
            Snapshots.ArmyCursorSnapshot.PresentationDataChanged -= this.ArmyCursorSnapshot_PresentationDataChanged;

            base.OnPresentationShuttingDown();
        }

        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);

            // The test reads the controller's current cursor, not the parameter. For any other
            // cursor, selection highlights are recomputed and data is forced to refresh, because
            // several relevance rules depend on the cursor type.
            if (Presentation.PresentationCursorController.CurrentCursor is ArmyCursor)
                return;

            RefreshSelectedArmy();

            DirtyfyForceData();
        }

        #endregion

        #region Public API

        public MilitaryForcePin_PustuleItem GetOrCreatePustuleItem(UITransform parent)
        {
            MilitaryForcePin_PustuleItem item = this.armyPinPustuleItemsPool.GetOrCreateItem(false);

            // SetParent is called only when the item is not already under the requested parent.
            if (item.UITransform.Parent != parent)
                item.transform.SetParent(parent.transform);

            return item;
        }

        public void ReleasePustuleItem(MilitaryForcePin_PustuleItem item)
        {
            // The item is unbound, returned to the pool, then moved back under the pool transform
            // so it leaves the pin's hierarchy.
            item.Unbind();
            this.armyPinPustuleItemsPool.ReleaseItem(item);

            item.transform.SetParent(this.pustulePoolTransform.transform);
        }

        public ArmyPin_CutForest GetOrCreateCutForest(UITransform parent)
        {
            ArmyPin_CutForest item = this.cutForestItemsPool.GetOrCreateItem(false);

            if (item.UITransform.Parent != parent)
            {
                item.transform.SetParent(parent.transform);
                // Only a newly reparented item is moved to the end of its parent's children; an
                // item already under that parent keeps its sibling place.
                item.transform.SetAsLastSibling();
            }

            return item;
        }

        public void ReleaseCutForest(ArmyPin_CutForest item)
        {
            // Unlike pustules, cut-forest items are not unbound, and they are reparented before
            // being released.
            item.transform.SetParent(this.cutForestPoolTransform.transform);
            this.cutForestItemsPool.ReleaseItem(item);
        }

        #endregion

        #region Internal logic

        protected override bool IsReadyForActivation()
        {
            // The factory controller is checked for null first, because IsDataRelevant and
            // ComputeWorldPosition call GetArmy on it.
            return
                Presentation.PresentationEntityFactoryController != null &&
                Presentation.PresentationEntityFactoryController.Status == PresentationController.PresentationControllerStatusEnum.Started &&
                Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void GetRemoteData(out ArmyInfo[] array, out int length, out int frame)
        {
            ref ArrayWithFrame<ArmyInfo> armyInfoArray = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo;
            array = armyInfoArray.Data;
            length = armyInfoArray.Length;
            frame = armyInfoArray.Frame;
        }

        protected override bool IsSameEntity(ref ArmyInfo lhs, ref ArmyInfo rhs)
        {
            return lhs.SimulationEntityGUID == rhs.SimulationEntityGUID;
        }

        protected override bool IsEntityAllocated(ref ArmyInfo info)
        {
            // Only the GUID is checked; unlike curiosities, there is no pool allocation index.
            return info.SimulationEntityGUID != SimulationEntityGUID.Zero;
        }

        /// <summary>
        /// HasChanged and HasMoved both return true, so every matched army counts as changed and
        /// moved, whereas curiosities count as moved only on a tile change.
        /// </summary>
        protected override bool HasChanged(ref ArmyInfo lhs, ref ArmyInfo rhs)
        {
            return true;
        }

        protected override bool HasMoved(ref ArmyInfo lhs, ref ArmyInfo rhs)
        {
            return true;
        }

        protected override bool IsDataRelevant(int dataIndex)
        {
            // Checks run in order and the first failure hides the pin: empty GUID, no presentation
            // army, army not ready, hidden tile, undetected enemy cloak, settlement placement,
            // battle rules, battle supporter selection.
            ref ArmyInfo armyInfo = ref this.GetData(dataIndex);

            if (armyInfo.SimulationEntityGUID == SimulationEntityGUID.Zero)
                return false;

            // Find the corresponding PresentationArmy.
            PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
            if (presentationArmy == null)
                return false;

            // An army that is not ready is still shown if it is locked by a battle.
            if (!presentationArmy.IsReady && !armyInfo.IsLockedByBattle)
                return false;

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            if (!Presentation.PresentationVisibilityController.IsTileVisible(armyInfo.TileIndex))
                return false;

            // Enemy units that are cloaked must be detected to not show them.
            if (armyInfo.EmpireIndex != localEmpireIndex && armyInfo.InvisibilityAvailability == UnitTagAvailability.Cloaked && !Presentation.PresentationVisibilityController.IsTileDetected(armyInfo.TileIndex))
                return false;

            // While doing Camp Setup.
            if (Presentation.PresentationCursorController.CurrentCursor is SettlementPlacementCursor cursor && armyInfo.SimulationEntityGUID == cursor.EntityGUID && armyInfo.TileIndex == Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex())
                return false;

            // In battle.
            if (armyInfo.IsLockedByBattle)
            {
                // Locked armies go through IsPinShownIfLockedInBattle; free armies whose unit is
                // invisible are kept only when their tile lies inside a valid battle preview.
                if (!this.IsPinShownIfLockedInBattle(ref armyInfo))
                    return false;
            }
            else
            {
                // If the Army's unit is not visible, show it only in the battle preview position.
                if (presentationArmy.PresentationUnit != null && !presentationArmy.PresentationUnit.IsVisible && !PresentationUtils.MilitaryForce.IsTileInsideValidBattlePreview(presentationArmy.TileIndex))
                    return false;
            }

            // Shown only participating armies when selecting battle supporters.
            if (Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor && battleReportCursor.Battle != null)
            {
                // While a battle report cursor has a battle, an army stays only if the support
                // snapshot is about that same battle and lists the army; a support index of -1
                // hides it.
                ref BattleExternalSupportSnapshot.Data battleExternalSupportData = ref Snapshots.BattleExternalSupportSnapshot.PresentationData;

                if (battleExternalSupportData.BattleGuid != battleReportCursor.BattleGuid ||
                    battleExternalSupportData.GetBattleExternalArmySupportIndex(armyInfo.SimulationEntityGUID) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        protected override Vector3 ComputeWorldPosition(int dataIndex)
        {
            ref ArmyInfo armyInfo = ref this.GetData(dataIndex);

            // A free army with a presentation army is pinned above its pawns. A battle-locked
            // army, or one whose presentation army is missing, falls back to the tile position.
            if (!armyInfo.IsLockedByBattle)
            {
                PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);

                if (presentationArmy != null)
                {
                    return PositioningUtils.ComputePawnsPinPosition(presentationArmy);
                }
            }

            return PositioningUtils.ComputeWorldPosition(armyInfo.TileIndex);
        }

        /// <summary>
        /// Some specific positioning for ArmyPin.
        /// </summary>
        protected override void SetPinPosition(IPin pin, int dataIndex, ref Vector3 worldPosition, ref Vector2 screenPosition, Camera camera)
        {
            if (dataIndex < 0)
            {
                // A negative data index has no army to read, so the base placement is used.
                base.SetPinPosition(pin, dataIndex, ref worldPosition, ref screenPosition, camera);
                return;
            }

            // The cast requires every pin of this subset to be an ArmyPin, as do the other casts
            // below.
            ArmyPin armyPin = (ArmyPin)pin;
            ref ArmyInfo armyInfo = ref this.GetData(dataIndex);

            // This 3d position ponderation adjustments allow the apparent position of the pin to stay the same after eventual scale adjustments.
            // It generally means that the as the pin is located further from the camera (therefore smaller), we need to make its y offset smaller to compensate.
            // However, on the y axis the declivity of the slope must be taken into account for the pins to not slide up or down after these adjustments.

            float distanceWithCamera = Vector3.Distance(worldPosition, camera.transform.position); //World distance with camera

            // With yPinLineFactor 3000 and the camera 60 units away, the pin line height is 50; at
            // 120 units it drops to 25.
            float yPinLine3dFactor = this.yPinLineFactor / distanceWithCamera;
            armyPin.PinLine.Height = yPinLine3dFactor;

            // The sum is assigned below without touching screenPosition, so unlike the curiosity
            // subsets the caller's screen position stays unchanged.
            Vector2 yx3dOffset = new Vector2(0, this.yPinOffsetFactor / distanceWithCamera);

            // The anchor also moves on x only under a battle report cursor with a battle unit on
            // the army's tile.
            if (Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor && this.AnyBattleUnitAt(armyInfo.TileIndex))
                yx3dOffset.x = this.xOffsetIfOtherPinPresent / distanceWithCamera;

            //Set the pin anchor (pivot) on screen
            armyPin.UITransform.Position2D = screenPosition + yx3dOffset;
        }

        protected override int ComputeLineIndex(int dataIndex)
        {
            // Pins are grouped into lines by the map row of the army's tile.
            return WorldPosition.RowFromTileIndex(this.GetData(dataIndex).TileIndex);
        }

        #endregion

        #region Optimization

        protected override void OnPinsConfigChanged()
        {
            base.OnPinsConfigChanged();

            // After the base handles the config change, every cached entry that holds a pin
            // (PinIndex 0 or more) has its ArmyPin marked dirty.
            int count = this.CurrentPinCacheCount;
            for (int i = 0; i < count; i++)
            {
                int pinCacheIndex = this.GetPinCacheIndex(i);
                ref PinCache pinCache = ref this.GetPinCache(pinCacheIndex);

                if (pinCache.PinIndex >= 0)
                {
                    ((ArmyPin)this.GetPin(pinCache.PinIndex)).Dirtyfy();
                }
            }
        }

        protected override void OnRefreshed()
        {
            base.OnRefreshed();

            // World positions are flagged after each refresh, which matches HasMoved treating
            // every army as moved.
            this.SetDirty(DirtyFlags.ForceWorldPositions);
        }

        #endregion

        #region Pin caching

        protected override void PostLoadPin(IPin pin)
        {
            // The back reference is set after the base post-load and cleared in PreUnloadPin
            // before the base unload, in mirrored order.
            base.PostLoadPin(pin);

            ((ArmyPin)pin).ArmyPinsSubset = this;
        }

        protected override void PreUnloadPin(IPin pin)
        {
            ((ArmyPin)pin).ArmyPinsSubset = null;

            base.PreUnloadPin(pin);
        }

        protected override void OnPinShown(IPin pin, ref PinCache pinCache, bool instant)
        {
            base.OnPinShown(pin, ref pinCache, instant);

            ArmyPin armyPin = (ArmyPin)pin;
            ref ArmyInfo armyInfo = ref this.GetData(pinCache.DataIndex);

            // Selection is decided when the pin appears, by comparing its army GUID with the army
            // cursor's GUID.
            armyPin.SetSelected(armyInfo.SimulationEntityGUID == this.FindSelectedArmyGuid());
        }

        protected override void OnPinHidden(IPin pin, ref PinCache pinCache, bool instant)
        {
            // Hidden pins are deselected, so a pin shown again starts deselected until OnPinShown
            // sets it.
            base.OnPinHidden(pin, ref pinCache, instant);

            ((ArmyPin)pin).SetSelected(false);
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Decides whether a battle-locked army is shown. No battle at its tile, or one not yet
        /// started, shows it. If the local empire is using an army cursor and the highlighted tile
        /// holds a started battle it contends in, only armies on that same battle's tile are shown.
        /// Otherwise a participant is shown only while Disengaging or Deploying, and an army not
        /// found among the participants is shown.
        /// </summary>
        private bool IsPinShownIfLockedInBattle(ref ArmyInfo armyInfo)
        {
            PresentationBattle battleAtTile = Presentation.PresentationBattleReportController.GetBattleAt(new WorldPosition(armyInfo.TileIndex));

            if (battleAtTile == null || battleAtTile.CurrentBattleState < PresentationBattleStatus.Started)
                return true;

            // Both empire indices come from snapshots, so the highlighted-battle rule applies only
            // when the army cursor belongs to the local empire.
            if (Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor && Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == Snapshots.ArmyCursorSnapshot.PresentationData.EmpireIndex)
            {
                PresentationBattle highlightedBattle = Presentation.PresentationBattleReportController.GetBattleAt(Presentation.PresentationCursorController.CurrentHighlightedPosition);

                if (highlightedBattle != null && highlightedBattle.CurrentBattleState >= PresentationBattleStatus.Started && highlightedBattle.GetContenderIndex(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) >= 0)
                    return highlightedBattle.BattleGuid == battleAtTile.BattleGuid;
            }

            if (battleAtTile.TryGetParticipant(armyInfo.SimulationEntityGUID, out PresentationParticipant participant))
            {
                if (participant.ParticipantInfo.ParticipantRole != ParticipantRole.Disengaging && participant.ParticipantInfo.ParticipantRole != ParticipantRole.Deploying)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when a battle exists at the tile and its arena reports a unit on that same
        /// position.
        /// </summary>
        private bool AnyBattleUnitAt(int tileIndex)
        {
            WorldPosition worldPosition = new WorldPosition(tileIndex);
            PresentationBattle presentationBattle = Presentation.PresentationBattleReportController.GetBattleAt(worldPosition);

            if (presentationBattle == null)
                return false;

            return presentationBattle.Arena.TryGetUnitAt(worldPosition, out PresentationBattleUnit _);
        }

        private SimulationEntityGUID FindSelectedArmyGuid()
        {
            // Zero stands for no selection when the army cursor snapshot is disabled or not
            // refreshed since start; IsDataRelevant already rejects armies with a zero GUID.
            if (!Snapshots.ArmyCursorSnapshot.Enabled || !Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted)
                return SimulationEntityGUID.Zero;

            return Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID;
        }

        private void RefreshSelectedArmy()
        {
            SimulationEntityGUID selectedArmyGuid = this.FindSelectedArmyGuid();

            int count = this.CurrentPinCacheCount;
            // Entries without a pin or without data are skipped; each remaining pin is selected
            // only if its army matches the current selection.
            for (int i = 0; i < count; i++)
            {
                int pinCacheIndex = this.GetPinCacheIndex(i);
                ref PinCache pinCache = ref this.GetPinCache(pinCacheIndex);
                int pinIndex = pinCache.PinIndex;

                if (pinIndex >= 0)
                {
                    ArmyPin pin = (ArmyPin)this.GetPin(pinIndex);

                    if (pinCache.DataIndex >= 0)
                    {
                        ref ArmyInfo armyInfo = ref this.GetData(pinCache.DataIndex);
                        pin.SetSelected(armyInfo.SimulationEntityGUID == selectedArmyGuid);
                    }
                }
            }
        }

        private void ArmyCursorSnapshot_PresentationDataChanged()
        {
            this.RefreshSelectedArmy();
        }

        #region Battle preview

        /// <summary>
        /// Every cached pin is told about the preview change, whether or not the preview involves
        /// its army.
        /// </summary>
        private void PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged(PresentationBattlePreview presentationBattlePreview, bool shown)
        {
            int count = this.CurrentPinCacheCount;
            for (int i = 0; i < count; i++)
            {
                int pinCacheIndex = this.GetPinCacheIndex(i);
                int pinIndex = this.GetPinCache(pinCacheIndex).PinIndex;

                if (pinIndex >= 0)
                {
                    ((ArmyPin)this.GetPin(pinIndex)).OnBattlePreviewChanged(presentationBattlePreview, shown);
                }
            }
        }

        private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
        {
            // Cursor moves force a data refresh only under army cursors, because the
            // highlighted-battle rule in IsPinShownIfLockedInBattle reads the highlighted
            // position.
            if (!(Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor))
                return;

            this.DirtyfyForceData();
        }

        #endregion

        #endregion
    }
}
