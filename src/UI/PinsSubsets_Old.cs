/*
 * Three pin subsets place screen-space pins over map tiles. One shows a ransack preview on the
 * tile hovered by an army ransack cursor. One lists battle aftermath notifications, and the player
 * can select or dismiss them. One shows battle capture points for a battle report cursor or a
 * visible battle preview. Each subset subscribes to snapshot, cursor or window events that call
 * Dirtyfy. Refresh hands the current data set to SetPresentationInfo, PinMustBeShown filters each
 * item and tests that it fits on screen, and RefreshPinPosition places the pin. Pin line heights
 * and offsets are scaled by 1/depth, so a factor of 3500 gives 350 at depth 10 and 100 at depth
 * 35.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.IO;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Shows a ransack preview pin only while the cursor is an ArmyRansackCursor and the preview's
    /// tile is the highlighted one. The subset also owns a pool of reward item widgets that pins
    /// borrow and return through the two public methods.
    /// </summary>
    [System.Serializable]
    public class AvailableRansackPinsSubset : PinsSubset_Old<RansackInfoPreview>
    {
        public override bool AlwaysActivated => false;

        /// <summary>
        /// Parent transform for idle pooled reward items; ReleaseRansackPinRewardItem moves
        /// returned items back under it.
        /// </summary>
        public UITransform RewardItemsPoolTransform => ransackRewardPoolTransform;

        // Settings

        public static readonly int PreInstantiateRansackRewardItemsCount = 8;

        /// <summary>
        /// Horizontal shift applied when an extractor or army shares the tile, divided by depth:
        /// 1500 at depth 10 moves the pin 150 to the right.
        /// </summary>
        [SerializeField]
        private float xOffsetIfOtherPinPresent = 1500;

        /// <summary>
        /// Divided by depth to get the pin line height, and also added to the pin's height for the
        /// on-screen test: 3500 at depth 14 gives 250.
        /// </summary>
        [SerializeField]
        private float pinLineHeightFactor = 3500;

        // Data

        private Pool<RansackPin_RewardItem> ransackRewardItemsPool;

        /// <summary>
        /// Passed to the pool in DoPostLoad as the parent of pre-instantiated items.
        /// </summary>
        [SerializeField]
        private UITransform ransackRewardPoolTransform;

        /// <summary>
        /// Prefab the reward item pool instantiates from.
        /// </summary>
        [SerializeField]
        private PrefabReference ransackRewardItemPrefab;

        /// <summary>
        /// Highlighted tile compared against each preview's tile in PinMustBeShown; reset to
        /// Invalid on deactivation and on presentation shutdown.
        /// </summary>
        private WorldPosition hoveredPosition = WorldPosition.Invalid;

        // Methods

        public RansackPin_RewardItem GetOrCreateRansackPinRewardItem(UITransform parent)
        {
            // An item whose UI parent already matches the requested parent is returned as is;
            // otherwise it is moved under the caller's transform and shown.
            var farAwayRewardPoolItem = ransackRewardItemsPool.GetOrCreateItem(false);
            if (farAwayRewardPoolItem.UITransform.Parent != parent)
            {
                farAwayRewardPoolItem.transform.SetParent(parent.transform);
                farAwayRewardPoolItem.Show(false);
            }
            return farAwayRewardPoolItem;
        }

        /// <summary>
        /// Reverse of GetOrCreateRansackPinRewardItem: hide, unbind, return to the pool, then
        /// reparent under the pool transform, so a later Get sees a different parent and reparents
        /// and shows it again.
        /// </summary>
        public void ReleaseRansackPinRewardItem(RansackPin_RewardItem item)
        {
            item.Hide(true);
            item.Unbind();
            ransackRewardItemsPool.ReleaseItem(item);
            item.transform.SetParent(RewardItemsPoolTransform.transform);
        }

        /// <summary>
        /// The cursor type and the highlighted tile both feed PinMustBeShown, so the tile is
        /// resampled and a refresh requested.
        /// </summary>
        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);
            hoveredPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
            this.Dirtyfy();
        }

        public override void OnLocalEmpireChange(Int32 localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
        }

        /// <summary>
        /// Cursor movement is tracked for the whole presentation lifetime; both handlers are
        /// removed in OnPresentationShuttingDown.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged += this.PresentationCursorController_PositionChanged;
            Snapshots.RansackCursorSnapshot.PresentationDataChanged += this.RansackCursorSnapshot_PresentationDataChanged;
        }

        /// <summary>
        /// Presentation info is cleared first, then the handlers are detached and the hovered tile
        /// is reset; base shutdown runs last.
        /// </summary>
        public override void OnPresentationShuttingDown()
        {
            SetPresentationInfo(null, Int32.MaxValue);
            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged -= this.PresentationCursorController_PositionChanged;
            Snapshots.RansackCursorSnapshot.PresentationDataChanged -= this.RansackCursorSnapshot_PresentationDataChanged;
            hoveredPosition = WorldPosition.Invalid;
            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Activation waits until the ransack cursor snapshot has refreshed since the presentation
        /// started, so Refresh reads populated data.
        /// </summary>
        public override bool IsReadyForActivation() => Snapshots.RansackCursorSnapshot.HasBeenRefreshedSinceStarted;

        /// <summary>
        /// The pool must be loaded with its parent and prefab before the coroutine pre-instantiates
        /// PreInstantiateRansackRewardItemsCount (8) items.
        /// </summary>
        protected override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();

            ransackRewardItemsPool.Load(RewardItemsPoolTransform, ransackRewardItemPrefab);
            yield return ransackRewardItemsPool.DoReserveItems(PreInstantiateRansackRewardItemsCount);
        }

        /// <summary>
        /// The reward pool is unloaded before the base unload runs.
        /// </summary>
        protected override void PreUnload()
        {
            ransackRewardItemsPool.Unload();
            base.PreUnload();
        }

        /// <summary>
        /// Reads the currently highlighted tile directly instead of waiting for the next
        /// PositionChanged event, then requests a refresh.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            Snapshots.RansackCursorSnapshot.PresentationDataChanged += this.RansackCursorSnapshot_PresentationDataChanged;
            hoveredPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
            this.Dirtyfy();
        }

        /// <summary>
        /// Stops reacting to snapshot changes and clears the hovered tile before the base
        /// deactivation.
        /// </summary>
        protected override void OnDeactivated()
        {
            Snapshots.RansackCursorSnapshot.PresentationDataChanged -= this.RansackCursorSnapshot_PresentationDataChanged;
            hoveredPosition = WorldPosition.Invalid;
            base.OnDeactivated();
        }

        /// <summary>
        /// Pushes data only while active and under an ArmyRansackCursor. After the cursor changes,
        /// the old previews stay in the set, but PinMustBeShown rejects them.
        /// </summary>
        protected override void Refresh()
        {
            if (!Activated)
                return;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.ArmyRansackCursor)
            {
                SetPresentationInfo(Snapshots.RansackCursorSnapshot.PresentationData.RansackInfo, true);
            }
        }

        /// <summary>
        /// Checks run in this order: valid army GUID, tile visibility (waived for the involved
        /// empires), cursor type, hovered tile, and finally fit on screen.
        /// </summary>
        protected override bool PinMustBeShown(RansackInfoPreview presentationInfo, Int32 index)
        {
            if (!presentationInfo.ArmyGUID.IsValid)
            {
                return false;
            }

            // Filter on visibility
            if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(presentationInfo.TileIndex))
            {
                // A preview on a hidden tile still shows when the local empire is either the
                // ransacking army's empire or the target empire.
                Int32 localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                if (localEmpireIndex != presentationInfo.ArmyEmpireIndex && localEmpireIndex != presentationInfo.TargetEmpireIndex)
                {
                    return false;
                }
            }

            // The pin shows only under the ransack cursor, and only for the tile currently
            // hovered; every other preview stays hidden.
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is not Cyrotor.Mercury.Presentation.ArmyRansackCursor)
            {
                return false;
            }
            else if (presentationInfo.TileIndex != hoveredPosition.ToTileIndex())
            {
                return false;
            }

            // Computes the tile's screen anchor and camera depth; depth scales the line height in
            // the fit test below.
            Vector2 anchoredPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            Single depth = 0;
            PositioningUtils.ComputePinPositionData(presentationInfo.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref depth, ref anchoredPosition);

            // The fit test uses the default pin size plus the depth-scaled line: at depth 7,
            // 3500/7 adds 500 to the height.
            Vector2 pinWidthAndHeight = defaultPinWidthAndHeightWithoutLine;
            pinWidthAndHeight.y += pinLineHeightFactor / depth;
            bool isInside = PositioningUtils.IsPinInsideScreen(anchoredPosition, pinWidthAndHeight);
            return isInside;
        }

        protected override void RefreshPinPosition(Pin<RansackInfoPreview> pin, Int32 index)
        {
            // Pins of this subset are expected to be AvailableRansackPin; the explicit cast throws
            // InvalidCastException otherwise.
            AvailableRansackPin availableRansackPin = (AvailableRansackPin)(object)pin;

            ref RansackInfoPreview presentationInfo = ref pin.PresentationInfoRef;
            Vector2 anchoredPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            Single depth = 0;
            PositioningUtils.ComputePinPositionData(presentationInfo.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref depth, ref anchoredPosition);
            // When an extractor district or an army occupies the same tile, the pin moves right so
            // it does not overlap the other pin there.
            if (IsThereAnExtractorOnTheSameTile(ref presentationInfo) || IsThereAnArmyOnTheSameTile(ref presentationInfo))
            {
                anchoredPosition.x += xOffsetIfOtherPinPresent / depth;
            }
            // Line height shrinks as depth grows, matching the value used in the on-screen test of
            // PinMustBeShown.
            availableRansackPin.PinLine.Height = pinLineHeightFactor / depth;
            availableRansackPin.UITransform.Position2D = anchoredPosition;
        }

        /// <summary>
        /// Row of the preview's tile, used by the base class for row ordering.
        /// </summary>
        protected override Int32 ComputeRowIndex(RansackInfoPreview info, Int32 index)
        {
            return new WorldPosition(info.TileIndex).Row;
        }

        /// <summary>
        /// True only when the district definition resolves to an ExtensionDistrictDefinition with
        /// ExtractResource set; unknown names or other definition types give false.
        /// </summary>
        private Boolean IsThereAnExtractorOnTheSameTile(ref RansackInfoPreview ransackInfoPreview)
        {
            ExtensionDistrictDefinition extensionDistrictDefinition = Utils.GameUtils.GetConstructibleDefinition(ransackInfoPreview.DistrictDefinitionName) as ExtensionDistrictDefinition;
            if (extensionDistrictDefinition == null)
            {
                return false;
            }

            return extensionDistrictDefinition.ExtractResource;
        }

        private Boolean IsThereAnArmyOnTheSameTile(ref RansackInfoPreview ransackInfoPreview)
        {
            // A negative index from the game snapshot means no army stands on the tile.
            return Snapshots.GameSnapshot.PresentationData.GetIndexForArmyAt(ransackInfoPreview.TileIndex) >= 0;
        }

        private void RansackCursorSnapshot_PresentationDataChanged()
        {
            this.Dirtyfy();
        }

        /// <summary>
        /// Movement is recorded only under an ArmyRansackCursor; moves made with other cursors
        /// leave hoveredPosition unchanged.
        /// </summary>
        private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition previousPosition)
        {
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.ArmyRansackCursor)
            {
                hoveredPosition = newPosition;
                this.Dirtyfy();
            }

        }
    }

    /// <summary>
    /// Shows one pin per battle aftermath notification in which the local empire fought. Clicking a
    /// pin selects that battle, hides its pin, raises SelectedBattleAftermathGuidChanged and
    /// dirties the window service; dismissing a pin posts an order that marks the notification
    /// Dismissed.
    /// </summary>
    [System.Serializable]
    public class BattleAftermathPinsSubset : PinsSubset_Old<BattleAftermathNotificationData>
    {
        /// <summary>
        /// Divided by depth for the line height and for the fit test: 4500 at depth 15 gives 300.
        /// </summary>
        [SerializeField]
        private Single pinLineHeightFactor = 4500;

        /// <summary>
        /// Depth-scaled amount added to x and taken from y in RefreshPinPosition.
        /// </summary>
        [SerializeField]
        private Single offsetFactor = 1500;

        /// <summary>
        /// Zero means no selection; UnselectBattleAftermath checks IsValid to detect that case.
        /// </summary>
        private SimulationEntityGUID selectedBattleAftermathGuid = SimulationEntityGUID.Zero;

        /// <summary>
        /// Reused buffer, rebuilt by each Refresh from the banner notifications and handed to
        /// SetPresentationInfo.
        /// </summary>
        private List<BattleAftermathNotificationData> battleAftermaths = new List<BattleAftermathNotificationData>();

        public event Action SelectedBattleAftermathGuidChanged;

        public SimulationEntityGUID SelectedBattleAftermathGuid => this.selectedBattleAftermathGuid;

        /// <summary>
        /// Does nothing for the already-selected GUID, and only warns for a GUID the banner
        /// snapshot does not hold. The cursor is reset before the GUID is stored, because
        /// OnCursorChange clears any selection.
        /// </summary>
        public void SelectBattleAftermath(SimulationEntityGUID battleAftermathGUID)
        {
            if (this.selectedBattleAftermathGuid == battleAftermathGUID)
            {
                return;
            }

            if (Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(battleAftermathGUID) < 0)
            {
                Diagnostics.LogWarning("Trying to select the BattleAftermath#" + battleAftermathGUID + " but there's no valid BattleAftermathNotificationData");
                return;
            }

            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
            this.selectedBattleAftermathGuid = battleAftermathGUID;
            // Resubmits the current list so PinMustBeShown now hides the newly selected battle's
            // pin.
            SetPresentationInfo(battleAftermaths, Int32.MaxValue);
            this.SelectedBattleAftermathGuidChanged?.Invoke();
            WindowsUtils.WindowsService.Dirtyfy();
        }

        /// <summary>
        /// Does nothing when nothing is selected. Otherwise it clears the GUID, notifies listeners
        /// and resubmits the list, so the previously hidden pin can show again.
        /// </summary>
        public void UnselectBattleAftermath()
        {
            if (!this.SelectedBattleAftermathGuid.IsValid)
            {
                return;
            }
            this.selectedBattleAftermathGuid = SimulationEntityGUID.Zero;
            this.SelectedBattleAftermathGuidChanged?.Invoke();
            SetPresentationInfo(battleAftermaths, Int32.MaxValue);
            WindowsUtils.WindowsService.Dirtyfy();
        }

        /// <summary>
        /// A selected battle is unselected first. The dismiss order is posted only when the banner
        /// still holds the notification; Refresh later skips it because its status is Dismissed.
        /// </summary>
        public void DismissBattleAftermath(SimulationEntityGUID dismissedBattleGuid)
        {
            if (this.SelectedBattleAftermathGuid == dismissedBattleGuid)
            {
                this.UnselectBattleAftermath();
            }

            Int32 index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(dismissedBattleGuid);
            if (index >= 0)
            {
                SandboxManager.PostOrder(new OrderChangeNotificationStatus
                {
                    NotificationId = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index].NotificationId,
                    NewStatus = NotificationStatus.Dismissed
                });
            }
        }

        /// <summary>
        /// Any banner data change requests a rebuild; the handler is removed in
        /// OnPresentationShuttingDown.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged += this.Dirtyfy;
        }

        public override void OnPresentationShuttingDown()
        {
            battleAftermaths.Clear();
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= this.Dirtyfy;
            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// The selection belongs to the previous empire's view, so it is dropped.
        /// </summary>
        public override void OnLocalEmpireChange(Int32 localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);

            this.UnselectBattleAftermath();
            this.Dirtyfy();
        }

        /// <summary>
        /// Any cursor change drops the selection; SelectBattleAftermath relies on this by switching
        /// the cursor before storing its GUID.
        /// </summary>
        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);

            this.UnselectBattleAftermath();
            this.Dirtyfy();
        }

        /// <summary>
        /// Activation waits until the notification banner snapshot has refreshed since the
        /// presentation started.
        /// </summary>
        public override Boolean IsReadyForActivation() => Snapshots.NotificationBannerSnapshot.HasBeenRefreshedSinceStarted;

        /// <summary>
        /// Each loaded pin gets click and dismiss handlers; PreUnloadPin removes them before the
        /// base unload.
        /// </summary>
        protected override void PostLoadPin(Pin<BattleAftermathNotificationData> pin)
        {
            base.PostLoadPin(pin);
            ((BattleAftermathPin)(object)pin).LeftClick += this.BattleAftermathPin_LeftClick;
            ((BattleAftermathPin)(object)pin).DismissPin += this.BattleAftermathPin_DismissPin;
        }

        protected override void PreUnloadPin(Pin<BattleAftermathNotificationData> pin)
        {
            ((BattleAftermathPin)(object)pin).LeftClick -= this.BattleAftermathPin_LeftClick;
            ((BattleAftermathPin)(object)pin).DismissPin -= this.BattleAftermathPin_DismissPin;
            base.PreUnloadPin(pin);
        }

        /// <summary>
        /// The narrative window is watched only while the subset is active.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WindowsUtils.GetWindow<NarrativeWindow>().VisibilityChange += this.NarrativeWindow_VisibilityChange;
        }

        /// <summary>
        /// Deactivation also drops the selection.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WindowsUtils.GetWindow<NarrativeWindow>().VisibilityChange -= this.NarrativeWindow_VisibilityChange;
            this.UnselectBattleAftermath();
        }

        protected override void OnPinShown(Pin<BattleAftermathNotificationData> pin, Boolean instant)
        {
            base.OnPinShown(pin, instant);
        }

        /// <summary>
        /// Collects non-dismissed battle aftermath notifications with a valid battle GUID and
        /// records whether the selected battle is still among them. If selected battle A was
        /// dismissed, it is not collected, the flag stays false, and A is unselected after the list
        /// is submitted.
        /// </summary>
        protected override void Refresh()
        {
            Boolean existsSelectedBattleAftermath = false;
            this.battleAftermaths.Clear();
            List<Notification> bannerNotifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
            Int32 bannerNotificationsCount = bannerNotifications.Count;
            for (Int32 iNotif = 0; iNotif < bannerNotificationsCount; ++iNotif)
            {
                // The `as` cast yields null for other notification types, which the next check
                // skips.
                Notification<BattleAftermathNotificationData> notification = bannerNotifications[iNotif] as Notification<BattleAftermathNotificationData>;
                if (notification != null && notification.NotificationStatus != NotificationStatus.Dismissed)
                {
                    SimulationEntityGUID battleGuid = notification.Data.BattleAftermathInfo.BattleGUID;
                    if (battleGuid.IsValid)
                    {
                        this.battleAftermaths.Add(notification.Data);
                        if (battleGuid == this.selectedBattleAftermathGuid)
                        {
                            existsSelectedBattleAftermath = true;
                        }
                    }
                }
            }
            SetPresentationInfo(battleAftermaths, Int32.MaxValue);
            if (this.selectedBattleAftermathGuid.IsValid && !existsSelectedBattleAftermath)
            {
                UnselectBattleAftermath();
            }
        }

        /// <summary>
        /// Hides pins with an invalid GUID, pins for battles in which the local empire was not a
        /// contender, the selected battle's pin, and pins that do not fit on screen.
        /// </summary>
        protected override Boolean PinMustBeShown(BattleAftermathNotificationData battleAftermathNotificationData, Int32 index)
        {
            ref BattleAftermathInfo infos = ref battleAftermathNotificationData.BattleAftermathInfo;
            if (!infos.BattleGUID.IsValid)
            {
                return false;
            }

            if (!infos.IsContender((Int32)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex))
            {
                return false;
            }

            if (this.SelectedBattleAftermathGuid == infos.BattleGUID)
            {
                return false;
            }
            Camera camera = CameraGraphicService.Camera;
            Int32 attackerTileIndex = battleAftermathNotificationData.BattleAftermathInfo.Attacker.WorldPosition.ToTileIndex();
            Int32 defenderTileIndex = battleAftermathNotificationData.BattleAftermathInfo.Defender.WorldPosition.ToTileIndex();
            Vector2 anchoredPosition = Vector2.zero;
            Single depth = 0;
            // The anchor and depth come from both the attacker tile and the defender tile, so the
            // pin sits relative to both sides of the battle.
            PositioningUtils.ComputeBattlePinPositionData(attackerTileIndex, defenderTileIndex, camera, ref anchoredPosition, ref depth);

            Vector2 pinWidthAndHeight = defaultPinWidthAndHeightWithoutLine;
            pinWidthAndHeight.y += pinLineHeightFactor / depth;
            bool isInside = PositioningUtils.IsPinInsideScreen(anchoredPosition, pinWidthAndHeight);
            return isInside;
        }

        protected override void RefreshPinPosition(Pin<BattleAftermathNotificationData> pin, Int32 index)
        {
            BattleAftermathPin battleAftermathPin = (BattleAftermathPin)(object)pin;

            ref BattleAftermathNotificationData presentationInfo = ref pin.PresentationInfoRef;
            Int32 attackerTileIndex = presentationInfo.BattleAftermathInfo.Attacker.WorldPosition.ToTileIndex();
            Int32 defenderTileIndex = presentationInfo.BattleAftermathInfo.Defender.WorldPosition.ToTileIndex();
            Vector2 anchoredPosition = Vector2.zero;
            Single depth = 0;
            PositioningUtils.ComputeBattlePinPositionData(attackerTileIndex, defenderTileIndex, CameraGraphicService.Camera, ref anchoredPosition, ref depth);
            // Example: 1500 at depth 15 gives 100, so x grows by 100 and y shrinks by 100.
            Single offset = this.offsetFactor / depth;
            anchoredPosition.x += offset;
            anchoredPosition.y -= offset;
            battleAftermathPin.PinLine.Height = this.pinLineHeightFactor / depth;
            battleAftermathPin.UITransform.Position2D = anchoredPosition;
        }

        protected override Int32 ComputeRowIndex(BattleAftermathNotificationData info, Int32 index)
        {
            // Integer mean of the two rows: rows 4 and 7 give 5.
            return (info.BattleAftermathInfo.Attacker.WorldPosition.Row + info.BattleAftermathInfo.Defender.WorldPosition.Row) / 2;
        }

        private void BattleAftermathPin_LeftClick(BattleAftermathPin battleAftermathPin)
        {
            this.SelectBattleAftermath(battleAftermathPin.PresentationInfo.BattleAftermathInfo.BattleGUID);
            // After selecting, the click is reported to the tutorial controller as the battle
            // result pin action.
            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.ClickOnBattleResultPin, SimulationEntityGUID.Zero, true);
        }

        private void BattleAftermathPin_DismissPin(BattleAftermathPin battleAftermathPin)
        {
            this.DismissBattleAftermath(battleAftermathPin.PresentationInfo.BattleAftermathInfo.BattleGUID);
        }

        private void NarrativeWindow_VisibilityChange(UIAbstractShowable window, UIAbstractShowable.VisibilityState previousState, UIAbstractShowable.VisibilityState newState)
        {
            // Only the Dismissed state clears the selection; other visibility transitions are
            // ignored.
            if (newState == UIAbstractShowable.VisibilityState.Dismissed)
            {
                this.UnselectBattleAftermath();
                this.Dirtyfy();
            }
        }
    }

    /// <summary>
    /// Shows capture point pins for the battle referenced by a BattleReportCursor or, when no such
    /// battle is bound, for the battle preview that is currently visible. BindCursor and
    /// UnbindCursor manage the event subscriptions on the cursor and the battle.
    /// </summary>
    [System.Serializable]
    public class BattleCapturePointPinsSubset : PinsSubset_Old<BattleCapturePoint>
    {
        public override bool AlwaysActivated => false;

        // Data
        [SerializeField]
        private float pinLineHeightFactor = 3500;

        [SerializeField]
        private float offsetXFactor = 1500;

        /// <summary>
        /// Bound battle; set by BindCursor, BattleReferenceChanged and ActionExecuted. When set,
        /// Refresh uses it in preference to the preview.
        /// </summary>
        private PresentationBattle presentationBattle;

        /// <summary>
        /// Preview stored while it is visible and set to null when hidden.
        /// </summary>
        private PresentationBattlePreview presentationBattlePreview;

        /// <summary>
        /// Cursor whose BattleReferenceChanged event is currently subscribed; null when unbound.
        /// </summary>
        private BattleReportCursor battleReportCursor;

        // Methods

        public override Boolean IsReadyForActivation() => true;

        /// <summary>
        /// Preview visibility is tracked for the whole presentation lifetime, independent of
        /// activation.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged += this.PresentationBattlePreviewControllerOnBattlePreviewVisibilityChanged;
        }

        public override void OnPresentationShuttingDown()
        {
            Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged -= this.PresentationBattlePreviewControllerOnBattlePreviewVisibilityChanged;
            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Each cursor change re-evaluates the bindings before requesting a refresh.
        /// </summary>
        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);
            this.BindCursor(false);
            this.Dirtyfy();
        }

        protected override void OnDeactivated()
        {
            // Bindings are released before the base deactivation.
            this.UnbindCursor();
            base.OnDeactivated();
        }

        /// <summary>
        /// A bound battle takes precedence; otherwise the preview's points are used, or null when
        /// there is no preview.
        /// </summary>
        protected override void Refresh()
        {
            if (this.presentationBattle != null)
            {
                SetPresentationInfo(this.presentationBattle.Arena.CapturePoints, int.MaxValue);
            }
            else
            {
                SetPresentationInfo(this.presentationBattlePreview?.BattleCapturePoints,
                    int.MaxValue);
            }
        }

        /// <summary>
        /// Points need a valid originator and a valid world position. After that, either a battle
        /// report cursor or a previewing battle must apply, and the pin must fit on screen.
        /// </summary>
        protected override Boolean PinMustBeShown(BattleCapturePoint presentationInfo, Int32 index)
        {
            if (!presentationInfo.OriginatorGUID.IsValid || !presentationInfo.Position.IsWorldPositionValid())
            {
                return false;
            }

            Camera camera = CameraGraphicService.Camera;
            // Under a battle report cursor, the battle found at the point's position must be the
            // cursor's battle and must be in a state valid for selection.
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor cursor)
            {
                PresentationBattle hoveredBattle = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetBattleAt(presentationInfo.Position);

                if (hoveredBattle == null)
                {
                    return false;
                }

                if (hoveredBattle.BattleGuid != cursor.BattleGuid)
                {
                    return false;
                }

                if (!hoveredBattle.IsBattleStateValidForSelection)
                {
                    return false;
                }
            }
            else if (this.presentationBattlePreview != null)
            {
                // Without that cursor, a preview shows points only while it is loading or
                // previewing, and only when the local empire is the attacker.
                if(this.presentationBattlePreview.CurrentStatus != PresentationBattlePreview.Status.Loading &&
                   this.presentationBattlePreview.CurrentStatus != PresentationBattlePreview.Status.Preview)
                {
                    return false;
                }

                if (this.presentationBattlePreview.AttackerEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                {
                    return false;
                }
            }
            else
            {
                // Neither a battle report cursor nor a preview: no capture point pin shows.
                return false;
            }

            Vector2 anchoredPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            Single depth = 0;
            // Computes the screen anchor and depth from the point's tile for the fit test.
            PositioningUtils.ComputePinPositionData(presentationInfo.Position.ToTileIndex(), camera, ref worldPosition, ref depth, ref anchoredPosition);

            Vector2 pinWidthAndHeight = defaultPinWidthAndHeightWithoutLine;
            pinWidthAndHeight.y += pinLineHeightFactor / depth;
            bool isInside = PositioningUtils.IsPinInsideScreen(anchoredPosition, pinWidthAndHeight);
            return isInside;
        }

        protected override void RefreshPinPosition(Pin<BattleCapturePoint> pin, Int32 index)
        {
            BattleCapturePointPin battleCapturePointPin = (BattleCapturePointPin)(object)pin;

            Vector2 anchoredPosition = Vector2.zero;
            Vector3 worldPosition = Vector3.zero;
            Single depth = 0;
            PositioningUtils.ComputePinPositionData(pin.PresentationInfoRef.Position.ToTileIndex(), CameraGraphicService.Camera, ref worldPosition, ref depth, ref anchoredPosition);
            // The pin moves right by offsetXFactor/depth; 1500 at depth 10 gives 150.
            anchoredPosition.x += offsetXFactor / depth;
            battleCapturePointPin.PinLine.Height = pinLineHeightFactor / depth;
            battleCapturePointPin.UITransform.Position2D = anchoredPosition;
        }

        protected override Int32 ComputeRowIndex(BattleCapturePoint info, Int32 index)
        {
            return info.Position.Row;
        }

        /// <summary>
        /// Unbinds when the cursor is a BattleReportCursor whose type differs from the stored one,
        /// when the bound battle's GUID differs from the cursor's, or when forced. For example, a
        /// plain cursor with a battle still bound compares a GUID against null and triggers an
        /// unbind; with nothing bound, both sides are null and nothing changes.
        /// </summary>
        private void BindCursor(Boolean forceUnbind = false)
        {
            Cyrotor.Mercury.Presentation.Cursor currentPresentationCursor
                = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor;
            BattleReportCursor currentBattleReportCursor
                = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;

            bool mustUnbind
                = (currentPresentationCursor is BattleReportCursor &&
                   currentPresentationCursor.GetType() != this.battleReportCursor?.GetType()) ||
                  this.presentationBattle?.BattleGuid != currentBattleReportCursor?.BattleGuid ||
                  forceUnbind;

            if (mustUnbind)
            {
                this.UnbindCursor();
            }

            // Only a BattleReportCursor gets bound; for any other cursor the method stops here.
            if (currentBattleReportCursor == null)
            {
                return;
            }

            // The cursor's battle becomes the bound battle, and handlers are attached to both the
            // cursor and the battle.
            this.battleReportCursor = currentBattleReportCursor;
            this.battleReportCursor.BattleReferenceChanged += this.BattleReportCursor_BattleReferenceChanged;
            this.presentationBattle = this.battleReportCursor.Battle;
            this.presentationBattle.ActionExecuted += this.PresentationActionExecuted;
        }

        /// <summary>
        /// Detaches and clears the battle and the cursor separately; both are null-checked, so
        /// repeated calls do nothing.
        /// </summary>
        private void UnbindCursor()
        {
            if (this.presentationBattle != null)
            {
                this.presentationBattle.ActionExecuted -= this.PresentationActionExecuted;
                this.presentationBattle = null;
            }
            if (this.battleReportCursor != null)
            {
                this.battleReportCursor.BattleReferenceChanged -= this.BattleReportCursor_BattleReferenceChanged;
                this.battleReportCursor = null;
            }
        }

        private void BattleReportCursor_BattleReferenceChanged(PresentationBattle presentationBattle)
        {
            // The new battle replaces the field, and the ActionExecuted handler moves from the
            // earlier battle instance to the new one.
            if (this.presentationBattle != null)
            {
                this.presentationBattle.ActionExecuted -= this.PresentationActionExecuted;
            }
            this.presentationBattle = presentationBattle;
            if (this.presentationBattle != null)
            {
                this.presentationBattle.ActionExecuted += this.PresentationActionExecuted;
            }
            // The new battle, or null, is read by the next Refresh; when it is null, Refresh falls
            // back to the preview.
            this.Dirtyfy();
        }

        private void PresentationActionExecuted(PresentationBattle presentationBattle)
        {
            // Takes the battle passed by the event as the bound reference, without changing
            // subscriptions, and requests a refresh.
            this.presentationBattle = presentationBattle;
            this.Dirtyfy();
        }

        private void PresentationBattlePreviewControllerOnBattlePreviewVisibilityChanged(PresentationBattlePreview presentationBattlePreview, Boolean visibility)
        {
            // A hidden preview is cleared, so Refresh and PinMustBeShown stop using it.
            this.presentationBattlePreview = visibility ? presentationBattlePreview : null;
            this.Dirtyfy();
        }
    }
}
