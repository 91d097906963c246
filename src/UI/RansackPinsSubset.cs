/*
 * Places screen pins over tiles listed in the game snapshot's RansackInfo data, and lends pooled
 * reward-item widgets to those pins. Activation waits for the game snapshot's first refresh. After
 * presentation starts, each snapshot change or local empire change marks the subset dirty, and
 * Refresh then hands the ransack data to the base class. The base class filters each entry through
 * PinMustBeShown, places it with RefreshPinPosition and groups it by ComputeRowIndex. The reward
 * pool is loaded in DoPostLoad and unloaded in PreUnload, so fetching items relies on DoPostLoad
 * having run.
 */
using Cyrotor.Extensions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    [System.Serializable]
    public class RansackPinsSubset : PinsSubset_Old<RansackInfo>
    {
        /// <summary>
        /// Number of reward items the pool reserves during DoPostLoad.
        /// </summary>
        public static readonly int PreInstantiateRansackRewardItemsCount = 8;

        /// <summary>
        /// Horizontal shift applied when another pin shares the tile, divided by camera distance so
        /// it shrinks when zoomed out; e.g. 1500 at distance 50 moves the pin 30 units right.
        /// </summary>
        [SerializeField]
        private float xOffsetIfOtherPinPresent = 1500.0f;
        /// <summary>
        /// Numerator of the pin line height, height = factor / distance; e.g. 3500 at distance 70
        /// gives 50. The same height is added to the visibility bounds in PinMustBeShown.
        /// </summary>
        [SerializeField]
        private float pinLineHeightFactor = 3500.0f;
        [SerializeField]
        private UITransform ransackRewardPoolTransform;
        [SerializeField]
        private PrefabReference ransackRewardItemPrefab;
        /// <summary>
        /// Loaded against RewardItemsPoolTransform in DoPostLoad and unloaded in PreUnload.
        /// </summary>
        private Pool<RansackPin_RewardItem> ransackRewardItemsPool;

        private WorldPosition hoveredPosition = WorldPosition.Invalid;

        public UITransform RewardItemsPoolTransform => this.ransackRewardPoolTransform;

        /// <summary>
        /// Takes an item from the pool and moves it under the requesting pin's transform. Show is
        /// called only when the parent actually changes, so an item already under that parent is
        /// returned without being shown again.
        /// </summary>
        public RansackPin_RewardItem GetOrCreateRansackPinRewardItem(UITransform parent)
        {
            RansackPin_RewardItem ransackPinRewardItem = this.ransackRewardItemsPool.GetOrCreateItem();
            if (ransackPinRewardItem.UITransform.Parent != parent)
            {
                ransackPinRewardItem.transform.SetParent(parent.transform);
                ransackPinRewardItem.Show();
            }

            return ransackPinRewardItem;
        }

        /// <summary>
        /// Hides the item (argument true) and unbinds it before pooling, then parks it under the
        /// pool transform. Because of that reparenting, the next GetOrCreate call sees a different
        /// parent and shows the item again.
        /// </summary>
        public void ReleaseRansackPinRewardItem(RansackPin_RewardItem item)
        {
            item.Hide(true);
            item.Unbind();
            this.ransackRewardItemsPool.ReleaseItem(item);
            item.transform.SetParent(this.RewardItemsPoolTransform.transform);
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            // PinMustBeShown compares the local empire index with the target and army empires, so
            // visibility must be re-evaluated.
            Dirtyfy();
        }

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            // Subscribes only after the base start coroutine has finished.
            Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
            // Unsubscribes first so no dirty mark arrives during shutdown, then hands a null info
            // set to the base class before its own shutdown runs.
            SetPresentationInfo(null, int.MaxValue);
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();
            // The pool is loaded after the base post-load completes, then
            // PreInstantiateRansackRewardItemsCount items are reserved inside the same coroutine.
            this.ransackRewardItemsPool.Load(this.RewardItemsPoolTransform, this.ransackRewardItemPrefab);
            yield return this.ransackRewardItemsPool.DoReserveItems(PreInstantiateRansackRewardItemsCount);
        }

        protected override void PreUnload()
        {
            // Tears down in reverse order of DoPostLoad: pool first, then the base class.
            this.ransackRewardItemsPool.Unload();
            base.PreUnload();
        }

        protected override void Refresh()
        {
            // Dirty marks received while inactive do not update the pins.
            if (!this.Activated)
            {
                return;
            }

            SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.RansackInfo, true);
        }

        protected override bool PinMustBeShown(RansackInfo presentationInfo, int index)
        {
            // A negative PoolAllocationIndex rejects the entry before any other check.
            if (presentationInfo.PoolAllocationIndex < 0)
            {
                return false;
            }

            // A pin on a tile hidden from view still shows when the local empire is either the
            // ransack target or the ransacking army's empire; e.g. local 2, target 2, army 5
            // passes, while local 4 with those values is rejected.
            if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(presentationInfo.TileIndex))
            {

                var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                if (localEmpireIndex != presentationInfo.TargetEmpireIndex)
                {
                    if (localEmpireIndex != presentationInfo.ArmyEmpireIndex)
                    {
                        return false;
                    }
                }
            }

            // A battle at the tile suppresses the ransack pin.
            if (Presentation.Presentation.PresentationBattleReportController.GetBattleAt(new WorldPosition(presentationInfo.TileIndex)) != null)
            {
                return false;
            }

            var pinTransformPosition = Vector2.zero;
            var pawnPosition = Vector3.zero;
            var distance = 0f;
            // Fills the pawn position, the camera distance and the pin's screen position for the
            // tile.
            PositioningUtils.ComputePinPositionData(presentationInfo.TileIndex, CameraGraphicService.Camera, ref pawnPosition, ref distance, ref pinTransformPosition);
            var pinLineHeight = this.pinLineHeightFactor / distance;
            // The default bounds exclude the line, so its distance-scaled height is added on top.
            // A pin whose anchor is just off screen but whose line reaches into view still counts
            // as inside; e.g. distance 70 adds 50.
            var bounds = this.defaultPinWidthAndHeightWithoutLine;
            bounds.y += pinLineHeight;

            return PositioningUtils.IsPinInsideScreen(pinTransformPosition, bounds);
        }

        protected override void RefreshPinPosition(Pin<RansackInfo> pin, int index)
        {
            // The cast requires every pin in this subset to be a RansackPin.
            var myPin = (RansackPin)pin;
            var pinTransformPosition = Vector2.zero;
            var worldPosition = Vector3.zero;
            var distance = 0f;

            PositioningUtils.ComputePinPositionData(pin.PresentationInfoRef.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref distance, ref pinTransformPosition);

            //If another pin is present, apply an offset.
            if (this.IsThereAnExtractorOnTheSameTile(ref myPin.PresentationInfoRef) || this.IsThereAnArmyOnTheSameTile(ref myPin.PresentationInfoRef))
            {
                // Scaled by distance like the line height; e.g. 1500 / 60 = 25. The extractor test
                // reads only the ransacked district's own definition.
                pinTransformPosition.x += this.xOffsetIfOtherPinPresent / distance;
            }

            // Same factor / distance height that PinMustBeShown added to the bounds.
            myPin.PinLine.Height = this.pinLineHeightFactor / distance;
            myPin.UITransform.Position2D = pinTransformPosition;
        }

        protected override int ComputeRowIndex(RansackInfo info, int index)
        {
            // Row comes from the tile's WorldPosition.
            return new WorldPosition(info.TileIndex).Row;
        }

        /// <summary>
        /// True only when the ransacked district's definition is an ExtensionDistrictDefinition
        /// flagged ExtractResource. A failed lookup or any other definition type gives false.
        /// </summary>
        private bool IsThereAnExtractorOnTheSameTile(ref RansackInfo ransackInfo)
        {
            var ransackDistrictDef = GameUtils.GetConstructibleDefinition(ransackInfo.DistrictDefinitionName) as Mercury.Data.Simulation.ExtensionDistrictDefinition;
            if (ransackDistrictDef == null)
            {
                return false;
            }

            return ransackDistrictDef.ExtractResource;
        }

        private bool IsThereAnArmyOnTheSameTile(ref RansackInfo ransackInfo)
        {
            // A non-negative index means the snapshot holds an army at this tile.
            return Snapshots.GameSnapshot.PresentationData.GetIndexForArmyAt(ransackInfo.TileIndex) >= 0;
        }

        #region Events from presentation
        /// <summary>
        /// Only marks the subset dirty; the data is re-read later in Refresh.
        /// </summary>
        private void GameSnapshot_PresentationDataChanged()
        {
            this.Dirtyfy();
        }
        #endregion
    }
}
