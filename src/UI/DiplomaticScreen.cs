/*
 * Runs the diplomacy window for the local empire and one other major empire. It fills a local side
 * and an other-empire side from the game and diplomatic snapshots, and it hosts one panel per tab
 * in an array indexed by the screen mode. Snapshot changes and notification refreshes are
 * subscribed to Dirtyfy. When the cursor's other empire changes, Refresh restarts the rebind
 * animation. The animator's start callback then unbinds, rebinds and refreshes. Otherwise Refresh
 * redraws both sides, picks a preferred tab from the cursor's grievance, demand or extractor
 * selection, or from notification levels, and opens it through SetCurrentMode. Load builds the
 * panel array that PostLoad, the presentation callbacks and every refresh loop read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Texts;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class DiplomaticScreen : GameWindow
    {
        public static readonly Vector2 FocusCameraPosition = new Vector2(0.5f, 0.3f);

        /// <summary>
        /// Reads the trade panel's display type from the open DiplomaticScreen window. When no such
        /// window exists, the null-conditional chain falls back to None, so static callers get a
        /// value without a window.
        /// </summary>
        public static PresentationTradeRoadController.TradeRoadDisplayType DefaultTradeRoadDisplayType
        {
            get
            {
                DiplomaticScreen window = WindowsUtils.GetWindow<DiplomaticScreen>();

                return window?.tradePanel.DefaultTradeRoadDisplayType ?? PresentationTradeRoadController.TradeRoadDisplayType.None;
            }
        }

        /// <summary>
        /// Played when the viewed empire changes. Its InProgressChange callback does the real
        /// unbind and rebind when it starts from the beginning, and it calls Dirtyfy when it
        /// reaches the end.
        /// </summary>
        [SerializeField]
        private UIAnimatorComponent rebindAnimator = null;

        #region UI - Me Panel

        [HeaderAttribute("Me Panel")]
        [SerializeField]
        private UIImage myAvatarBackground = null;

        [SerializeField]
        private AvatarPortraitPanel myAvatarPortrait = null;

        [SerializeField]
        private DiplomaticScreen_SubtitlePanel mySubtitle = null;

        [SerializeField]
        private UILabel myName = null;

        [SerializeField]
        private DiplomaticScreen_BadgesGroup myBadges = null;

        [SerializeField]
        private DiplomaticScreen_AIFeedbacks myAiFeedbacks = null;

        #endregion

        #region UI - Back Panel

        [HeaderAttribute("Them Banner")]
        [SerializeField]
        private UILabel theirFactionName = null;

        [SerializeField]
        private UILabel theirEraName = null;

        [SerializeField]
        private UIImage theirAffinityPicto = null;

        [SerializeField]
        private UITransform empireToggleGroup = null;

        /// <summary>
        /// Instantiated under empireToggleGroup in PostLoad. The resulting component is kept in
        /// empireToggle, which is not serialized and stays null until PostLoad has run.
        /// </summary>
        [SerializeField]
        private PrefabReference empireTogglePrefab = null;
        [NonSerialized]
        private EmpireToggle empireToggle;

        [SerializeField]
        private EmpireBanner_FamePennant theirFamePennant = null;

        [SerializeField]
        private UIImage theirEraStarSample = null;

        [SerializeField]
        private UITable2D theirEraStarsTable = null;

        [SerializeField]
        private UITransform theirEraStarsFallbackTransform = null;

        [SerializeField]
        private UILabel theirEraStarsFallbackLabel = null;

        #endregion

        #region UI - Them Panel

        [HeaderAttribute("Them Panel")]
        [SerializeField]
        private UIImage theirAvatarBackground = null;

        [SerializeField]
        private AvatarPortraitPanel theirAvatarPortrait = null;

        [SerializeField]
        private DiplomaticScreen_SubtitlePanel theirSubtitle = null;

        [SerializeField]
        private DiplomaticScreen_ThirdPartySubtitle theirThirdPartySubtitle = null;

        [SerializeField]
        private UILabel theirName = null;

        [SerializeField]
        private DiplomaticScreen_BadgesGroup theirBadges = null;

        [SerializeField]
        private UIButton closeButton = null;

        [SerializeField]
        private UITransform previousEmpireTransform = null;

        [SerializeField]
        private UIButton previousEmpireButton = null;

        [SerializeField]
        private UITransform nextEmpireTransform = null;

        [SerializeField]
        private UIButton nextEmpireButton = null;

        [SerializeField]
        private DiplomaticScreen_AIFeedbacks theirAiFeedbacks = null;

        #endregion

        #region UI - Middle

        [HeaderAttribute("Middle")]
        [SerializeField]
        private DiplomaticScreen_NegociationGroup negociationGroup = null;

        [SerializeField]
        private UITransform panelBackground = null;

        /// <summary>
        /// Bound in Load to panelBackground.Height. SetCurrentMode and the panel height callbacks
        /// call AnimateTo with a panel's PreferredHeight, and SpecificUpdate advances it.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator panelBackgroundHeightAnimator = new FuzzyFloatAnimator();

        #endregion

        #region Panels

        [SerializeField]
        private DiplomaticRelationsPanel relationsPanel = null;

        [SerializeField]
        private DiplomaticTreatiesPanel treatiesPanel = null;

        [SerializeField]
        private DiplomaticCrisisPanel crisisPanel = null;

        [SerializeField]
        private DiplomaticTradePanel tradePanel = null;

        /// <summary>
        /// Indexed by (int)DiplomaticScreenMode and sized in Load to the number of enum values.
        /// Modes without a panel keep a null slot, and every loop over it skips nulls. It is null
        /// before Load and after Unload.
        /// </summary>
        private IDiplomaticPanel[] allPanels = null;

        #endregion

        /// <summary>
        /// None means no tab panel is open. Every lookup into allPanels with this value first
        /// checks for None.
        /// </summary>
        private DiplomaticScreenMode currentMode = DiplomaticScreenMode.None;
        /// <summary>
        /// Other empire the screen is currently bound to, set in Bind_OnBeginShow and reset to -1
        /// on hide. Refresh compares the cursor's other empire against it to detect a switch.
        /// </summary>
        private int lastOtherEmpireIndex = -1;
        private int lastSelectedGrievanceEmpireIndex = -1;
        /// <summary>
        /// Cursor selection seen by the previous FindPreferredMode call. A difference from it turns
        /// a Crisis or Trade preference into a strong one. Cleared to -1 and Zero on hide, so the
        /// first refresh after showing counts any selection as new.
        /// </summary>
        private int lastSelectedGrievanceIndex = -1;
        private int lastSelectedDemandEmpireIndex = -1;
        private int lastSelectedDemandIndex = -1;
        private SimulationEntityGUID lastExtractorGuid = SimulationEntityGUID.Zero;

        /// <summary>
        /// Set by Refresh when the cursor points at a different empire, and cleared at the end of
        /// the next full Refresh. While it is set, the rebind keeps currentMode instead of
        /// resetting it to None, and FindPreferredMode reopens the same tab.
        /// </summary>
        private bool isSwitchingOtherEmpire = false;

        /// <summary>
        /// Star images kept between refreshes and handed to the era-star helper together with the
        /// sample image.
        /// </summary>
        private List<UIImage> theirEraStars = new List<UIImage>();

        /// <summary>
        /// Resolved in PostLoad. While it is null, avatar subtitles default to shown.
        /// </summary>
        private IUISettingsService uiSettingsService = null;

        /// <summary>
        /// Returns the highest notification level for another empire. It considers the screen-wide
        /// level and the level of each tab whose panel reports no ComputeTabsFailures for that
        /// empire's relation summary. Example: if the Trade tab's level is above the screen-wide
        /// level and the trade panel has no failures, the Trade level is returned. A tab with
        /// failures adds nothing, however high its level is.
        /// </summary>
        public DiplomaticNotificationType ComputeNotificationType(int otherEmpireIndex)
        {
            IDiplomaticNotificationsController controler = WindowsUtils.DiplomaticNotificationsController;
            ref readonly DiplomaticRelationSummaryInfo otherEmpireSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];

            DiplomaticNotificationType notificationType = controler.GetNotificationType(DiplomaticScreenMode.None, otherEmpireIndex);

            // allPanels is null before Load and after Unload. A zero length then skips the loop,
            // and only the screen-wide level is returned.
            int allPanelsLength = allPanels?.Length ?? 0;

            // Sequential loop on purpose to enforce this enum order 
            for (int i = 0; i < allPanelsLength; i++)
            {
                IDiplomaticPanel panel = allPanels[i];

                if (panel is null || panel.ComputeTabsFailures(in otherEmpireSummary) != UIFailureFlags.None)
                {
                    continue;
                }

                // The loop index doubles as the mode because allPanels is laid out by mode value.
                DiplomaticNotificationType panelNotificationLevel = controler.GetNotificationType((DiplomaticScreenMode)i, otherEmpireIndex);

                // Enum comparison: later members of DiplomaticNotificationType count as more
                // urgent, and equal levels keep the earlier one.
                if (panelNotificationLevel > notificationType)
                {
                    notificationType = panelNotificationLevel;
                }
            }

            return notificationType;
        }

        #region Presentation Callbacks

        /// <summary>
        /// Subscriptions are made only after the base and every panel have finished their start
        /// coroutines in mode order. Snapshot, notification and avatar events therefore reach the
        /// screen only once all panels have started.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            int allPanelsLength = allPanels?.Length ?? 0;

            for (int i = 0; i < allPanelsLength; i++)
            {
                IDiplomaticPanel panel = allPanels[i];

                yield return panel?.OnPresentationStarted();
            }

            Snapshots.DiplomaticSnapshot.PresentationDataChanged += this.Dirtyfy;
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += this.Dirtyfy;

            WindowsUtils.DiplomaticNotificationsController.Refreshed += this.Dirtyfy;

            Presentation.Presentation.PresentationAvatarController.AvatarDialogSoundChange += this.DiplomaticAvatarDialogDirector_SoundsEvent;
            Presentation.Presentation.PresentationAvatarController.OnDisplayThirdPersonSubtitle += this.DiplomaticAvatarDialogDirector_DisplayThirdPersonSubtitle;
        }

        /// <summary>
        /// Undoes OnPresentationStarted in reverse. Handlers are removed first, then the panels
        /// shut down, then the base, so no event reaches a panel that is being shut down.
        /// </summary>
        public override void OnPresentationShuttingDown()
        {
            Presentation.Presentation.PresentationAvatarController.AvatarDialogSoundChange -= this.DiplomaticAvatarDialogDirector_SoundsEvent;
            Presentation.Presentation.PresentationAvatarController.OnDisplayThirdPersonSubtitle -= this.DiplomaticAvatarDialogDirector_DisplayThirdPersonSubtitle;

            WindowsUtils.DiplomaticNotificationsController.Refreshed -= this.Dirtyfy;

            Snapshots.DiplomaticSnapshot.PresentationDataChanged -= this.Dirtyfy;
            Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= this.Dirtyfy;

            int allPanelsLength = allPanels?.Length ?? 0;

            for (int i = 0; i < allPanelsLength; i++)
            {
                allPanels[i]?.OnPresentationShuttingDown();
            }

            base.OnPresentationShuttingDown();
        }

        #endregion

        #region Inputs

        /// <summary>
        /// Exit input goes first to the open tab's panel, which may consume it; otherwise the
        /// current cursor's Back runs. An exit input is always reported as handled, while other
        /// inputs not caught by the base return false.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }
            else if (InputEventExtension.IsExitEvent(inputEvent))
            {
                if (currentMode != DiplomaticScreenMode.None)
                {
                    // A null panel slot makes this expression null, and null == true is false, so
                    // a mode without a panel falls through to the cursor Back.
                    if (allPanels[(int)currentMode]?.TryCatchExitInput() == true)
                    {
                        return true;
                    }
                }

                Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();

                return true;
            }

            return false;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Clears every panel and returns to the default cursor, because anything bound for the
        /// previous local empire no longer matches the new one.
        /// </summary>
        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);

            int allPanelsLength = allPanels.Length;
            for (int i = 0; i < allPanelsLength; i++)
            {
                allPanels[i]?.Clear();
            }

            Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(false);
        }

        #endregion

        #region Initialization & Load

        protected override void Load()
        {
            // The child elements are loaded before base.Load and before their events are hooked.
            this.closeButton.LoadIfNecessary();
            this.previousEmpireButton.LoadIfNecessary();
            this.nextEmpireButton.LoadIfNecessary();
            this.panelBackground.LoadIfNecessary();
            this.rebindAnimator.LoadIfNecessary();
            this.theirThirdPartySubtitle.LoadIfNecessary();

            base.Load();

            // The getter and setter give the animator direct read and write access to the
            // background height.
            this.panelBackgroundHeightAnimator.Load(() => panelBackground.Height, (float v) => panelBackground.Height = v);

            this.closeButton.LeftClick += this.CloseButton_LeftClick;
            this.previousEmpireButton.LeftClick += this.PreviousEmpireButton_LeftClick;
            this.nextEmpireButton.LeftClick += this.NextEmpireButton_LeftClick;

            this.tradePanel.PreferredHeightChanged += this.DiplomaticTradePanel_PreferredHeightChanged;
            this.crisisPanel.PreferredHeightChanged += this.DiplomaticCrisidPanel_PreferredHeightChanged;

            this.rebindAnimator.InProgressChange += this.RebindAnimator_InProgressChange;

            this.theirThirdPartySubtitle.UITransform.PositionOrSizeChange += this.ThirdPartySubtitle_PositionOrSizeChange;
            this.theirThirdPartySubtitle.VisibilityChange += this.ThirdPartySubtitle_VisibilityChange;

            // Panels
            Array.Resize(ref this.allPanels, System.Enum.GetValues(typeof(DiplomaticScreenMode)).Length);
            // Modes not assigned here keep null slots. SetCurrentMode logs such modes and keeps
            // the current tab instead.
            this.allPanels[(int)DiplomaticScreenMode.Relations] = this.relationsPanel;
            this.allPanels[(int)DiplomaticScreenMode.Treaties] = this.treatiesPanel;
            this.allPanels[(int)DiplomaticScreenMode.Crisis] = this.crisisPanel;
            this.allPanels[(int)DiplomaticScreenMode.Trade] = this.tradePanel;
        }

        /// <summary>
        /// Detaches the handlers in the reverse order of Load and drops the panel array. The loops
        /// that use allPanels?.Length then see zero panels.
        /// </summary>
        protected override void Unload()
        {
            this.allPanels = null;

            this.theirThirdPartySubtitle.UITransform.PositionOrSizeChange -= this.ThirdPartySubtitle_PositionOrSizeChange;
            this.theirThirdPartySubtitle.VisibilityChange -= this.ThirdPartySubtitle_VisibilityChange;

            this.rebindAnimator.InProgressChange -= this.RebindAnimator_InProgressChange;

            this.crisisPanel.PreferredHeightChanged -= this.DiplomaticCrisidPanel_PreferredHeightChanged;
            this.tradePanel.PreferredHeightChanged -= this.DiplomaticTradePanel_PreferredHeightChanged;

            this.nextEmpireButton.LeftClick -= this.NextEmpireButton_LeftClick;
            this.previousEmpireButton.LeftClick -= this.PreviousEmpireButton_LeftClick;
            this.closeButton.LeftClick -= this.CloseButton_LeftClick;

            base.Unload();
        }

        /// <summary>
        /// Waits until the UI settings service is bound before reading it. It then creates the
        /// empire toggle once, reserves badge and AI feedback items, gives the negotiation group
        /// its tab-switch callback and runs each panel's post-load coroutine in mode order.
        /// </summary>
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            yield return Services.DoWaitForBindService<IUISettingsService>();
            this.uiSettingsService = Services.GetService<IUISettingsService>();

            // EmpireToggle
            if (this.empireToggle == null)
            {
                // The instantiation coroutine reports the created transform through this weak
                // reference, and its Target is read once the coroutine has completed.
                WeakReference<UITransform> child = new WeakReference<UITransform>(null);
                yield return this.empireToggleGroup.DoInstantiateChild(this.empireTogglePrefab.Transform, child, "_TheirEmpireToggle");

                this.empireToggle = child.Target?.GetComponent<EmpireToggle>();
                this.empireToggle.LoadIfNecessary();
                this.empireToggle.PostLoad(true, true);
            }

            // Badges
            yield return this.myBadges.DoReserveItems(true);
            // The other empire's badges reuse the sample item of the local badges, so the local
            // badges must be reserved first.
            yield return this.theirBadges.DoReserveItems(this.myBadges.BadgeItemSample, false);

            // AI Feedbacks
            this.myAiFeedbacks.ReserveItems();
            this.theirAiFeedbacks.ReserveItems();

            // Negociation group
            this.negociationGroup.PostLoad(NegociationGroup_TabSwitch);

            int allPanelsLength = allPanels?.Length ?? 0;

            for (int i = 0; i < allPanelsLength; i++)
            {
                IDiplomaticPanel panel = allPanels[i];

                if (panel is null)
                {
                    continue;
                }

                yield return panel?.DoPostLoad();
            }
        }

        /// <summary>
        /// Expects PostLoad to have created empireToggle. Panels and the negotiation group are
        /// pre-unloaded before the base.
        /// </summary>
        protected override void PreUnload()
        {
            this.empireToggle.PreUnload();

            int allPanelsLength = allPanels?.Length ?? 0;

            for (int i = 0; i < allPanelsLength; i++)
            {
                allPanels[i]?.PreUnload();
            }

            this.negociationGroup.PreUnload();

            base.PreUnload();
        }

        #endregion

        #region Display

        protected override bool IsReadyForShowing()
        {
            // We need to wait for the first refresh, it contains info for the local empire.

            return Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // The local portrait is bound only here and in no rebind, because a rebind changes
            // only the other empire.
            this.Bind_OnBeginShow(bindMyAvatar: true, instant);
        }

        protected override void OnEndShow(bool instant)
        {
            base.OnEndShow(instant);
            this.Bind_OnEndShow();
        }

        /// <summary>
        /// A rebind that is still running is paused before the screen unbinds, so it does not carry
        /// on during the hide.
        /// </summary>
        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            if (rebindAnimator.InProgress)
            {
                rebindAnimator.Pause();
            }

            this.Unbind_OnBeginHide(instant);
        }

        /// <summary>
        /// Unlike the rebind path, a real hide also unbinds the local portrait, and it clears every
        /// panel once the hide has finished.
        /// </summary>
        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);
            this.Unbind_OnEndHide(unbindMyAvatar: true);
        }

        /// <summary>
        /// Any visibility transition pauses the rebind animation. Refresh restarts it from the
        /// beginning when a switch is needed.
        /// </summary>
        protected override void OnVisibilityChanged(VisibilityState oldState, VisibilityState newState)
        {
            base.OnVisibilityChanged(oldState, newState);

            rebindAnimator.Pause();
        }

        /// <summary>
        /// Advances the background height animation and the fame pennant on each update.
        /// </summary>
        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            this.panelBackgroundHeightAnimator.SpecificUpdate();
            this.theirFamePennant.SpecificUpdate();
        }

        #endregion

        #region Refresh

        protected override void Refresh()
        {
            base.Refresh();

            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            // A negative index means the cursor has no other empire. Every summary lookup below
            // needs a valid index, so the refresh stops after logging.
            if (otherEmpireIndex < 0)
            {
                Diagnostics.LogError("No other empire is selected.");
                return;
            }

            // A new other empire is not drawn here. The rebind animation is restarted, and its
            // start callback unbinds, rebinds through Bind_OnBeginShow, which updates
            // lastOtherEmpireIndex, and calls RefreshNow; that refresh then passes this check.
            if (this.lastOtherEmpireIndex != otherEmpireIndex)
            {
                this.isSwitchingOtherEmpire = true;

                // A running animation is snapped to its end and paused first, so ResetToBeginning
                // and Play start a fresh run that the start callback sees as at its beginning.
                if (rebindAnimator.InProgress)
                {
                    rebindAnimator.ResetToEnd();
                    rebindAnimator.Pause();
                }
                rebindAnimator.ResetToBeginning();
                rebindAnimator.Play();

                return;
            }

            DiplomaticStateType diplomaticState = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.CurrentState;
            // When the relation is a local war defeat or victory, the screen hands back to the
            // default cursor and draws nothing more.
            if (diplomaticState == DiplomaticStateType.LocalWarDefeat || diplomaticState == DiplomaticStateType.LocalWarVictory)
            {
                Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
                return;
            }

            // A stale grievance or demand selection steps the cursor back and ends this refresh
            // before anything is drawn.
            if (this.ResetSelectionIfNeeded())
            {
                return;
            }

            // Only a fully visible screen asks the negotiation group to keep its tab mode; every
            // other visibility state passes false.
            bool keepMode = (this.Visibility == VisibilityState.Visible);

            this.RefreshMyGroup();
            this.RefreshTheirGroup();

            this.negociationGroup.Refresh(this.allPanels, keepMode);

            DiplomaticScreenMode preferedMode = this.currentMode;
            bool strong = false;
            FindPreferredMode(out preferedMode, out strong);

            // Open prefered mode if:
            // - No current mode
            // - Prefered mode is not interactive.
            // - Prefered mode is available and not the current one for a strong reason.
            // - When the thing we are watching changes an empire (it might invalidate the summary data)
            if (this.currentMode == DiplomaticScreenMode.None ||
                !this.negociationGroup.IsTabInteractive(this.currentMode) ||
                (this.currentMode != preferedMode && strong) || 
                this.isSwitchingOtherEmpire)
            {
                this.SetCurrentMode(preferedMode);
            }
            // Refresh current mode
            else if (this.currentMode != DiplomaticScreenMode.None)
            {
                // With the same tab kept, only its panel is refreshed, and its notification is
                // marked read again for this empire.
                this.allPanels[(int)this.currentMode]?.RefreshNow();

                WindowsUtils.DiplomaticNotificationsController.NotifyDiplomaticModeRead(otherEmpireIndex, currentMode);
            }

            // Cleared only after a full refresh, so the rebind's own RefreshNow still sees the
            // switch when it chooses a tab.
            this.isSwitchingOtherEmpire = false;
        }

        /// <summary>
        /// Shared by the show transition and by the start of a rebind, which passes bindMyAvatar
        /// false. It records the bound empire in lastOtherEmpireIndex, refreshes the blips, marks
        /// the screen read and starts the avatar dialog between the two portraits' empires.
        /// </summary>
        private void Bind_OnBeginShow(bool bindMyAvatar, bool instant)
        {
            // Avatars
            int myEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            if (bindMyAvatar)
            {
                this.myAvatarPortrait.Bind(myEmpireIndex);
            }

            int theirEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            this.theirAvatarPortrait.Bind(theirEmpireIndex);

            // Blips
            this.negociationGroup.RefreshBlips(instant);

            // Notification
            WindowsUtils.DiplomaticNotificationsController.NotifyDiplomaticScreenRead(theirEmpireIndex);

            this.lastOtherEmpireIndex = theirEmpireIndex;

            // Set "None" mode when a new interface is opened.
            if (!this.isSwitchingOtherEmpire)
            {
                // A fresh opening starts with no tab, so Refresh picks one. A rebind keeps the tab
                // for FindPreferredMode to reuse.
                this.currentMode = DiplomaticScreenMode.None;
            }

            // Avatar director
            Presentation.Presentation.PresentationAvatarController.StartDialogBetween(this.myAvatarPortrait.EmpireIndex, this.theirAvatarPortrait.EmpireIndex);
        }

        private void Bind_OnEndShow()
        {

        }


        /// <summary>
        /// Shared by the hide transition and by the start of a rebind. It clears AI feedbacks and
        /// subtitles, stops the dialogs, hides the open panel at once and forgets the bound empire
        /// and cursor selection.
        /// </summary>
        private void Unbind_OnBeginHide(bool instant)
        {
            // AI Feedbacks.
            this.myAiFeedbacks.Clear();
            this.theirAiFeedbacks.Clear();

            // Avatar director
            Presentation.Presentation.PresentationAvatarController.StopDialogs();

            this.mySubtitle.Unbind();
            this.theirSubtitle.Unbind();

            this.theirThirdPartySubtitle.Unbind();

            // Tab.
            if (this.currentMode != DiplomaticScreenMode.None)
            {
                this.allPanels[(int)this.currentMode]?.Hide(instant: true);

                // During a rebind the mode survives so that the same tab reopens for the next
                // empire. On a real hide, the tutorial is told that the tab closed and the mode
                // returns to None.
                if (!this.isSwitchingOtherEmpire)
                {
                    Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyTabClosed(this.currentMode);
                    this.currentMode = DiplomaticScreenMode.None;
                }
            }

            // These sentinels make the next FindPreferredMode treat any current grievance, demand
            // or extractor selection as changed, and so as strong.
            this.lastOtherEmpireIndex = -1;
            this.lastSelectedGrievanceEmpireIndex = -1;
            this.lastSelectedGrievanceIndex = -1;
            this.lastSelectedDemandEmpireIndex = -1;
            this.lastSelectedDemandIndex = -1;
            this.lastExtractorGuid = SimulationEntityGUID.Zero;
        }

        /// <summary>
        /// The other empire's portrait is always unbound, the local one only on a real hide, and
        /// then each panel is cleared.
        /// </summary>
        private void Unbind_OnEndHide(bool unbindMyAvatar)
        {
            // Avatar
            if (unbindMyAvatar)
            {
                this.myAvatarPortrait.Unbind();
            }

            this.theirAvatarPortrait.Unbind();

            // Tabs
            int allPanelsLength = allPanels.Length;
            for (int i = 0; i < allPanelsLength; i++)
            {
                allPanels[i]?.Clear();
            }
        }

        /// <summary>
        /// Chooses the tab the screen wants and whether the reason is strong enough to leave the
        /// current one. A grievance or demand selection wants Crisis, and an extractor selection
        /// wants Trade unless the other empire is eliminated. A trade cursor wants Trade weakly.
        /// Otherwise the interactive tab with the highest notification wins. A preference is strong
        /// only when the selection differs from the previous call.
        /// </summary>
        private void FindPreferredMode(out DiplomaticScreenMode preferedMode, out bool strong)
        {
            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            // Prioritise the Extractor of the Diplomatic Cursor.
            bool otherEmpireIsEliminated = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex].CurrentState == DiplomaticStateType.LocalEmpireEliminated;
            int GrievanceIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex;
            int GrievanceEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex;
            int DemandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex;
            int DemandEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandEmpireIndex;
            SimulationEntityGUID extractorGuid = Snapshots.DiplomaticCursorSnapshot.PresentationData.ExtractorGuid;

            // Compares the cursor with the selection stored by the previous call, then stores the
            // new one. Example: selecting a second grievance moves GrievanceIndex from 0 to 1, so
            // extractorChanged is true and Crisis becomes a strong preference.
            bool extractorChanged =
                this.lastSelectedGrievanceIndex != GrievanceIndex ||
                this.lastSelectedGrievanceEmpireIndex != GrievanceEmpireIndex ||
                this.lastSelectedDemandIndex != DemandIndex ||
                this.lastSelectedDemandEmpireIndex != DemandEmpireIndex ||
                this.lastExtractorGuid != extractorGuid;

            this.lastSelectedGrievanceIndex = GrievanceIndex;
            this.lastSelectedGrievanceEmpireIndex = GrievanceEmpireIndex;
            this.lastSelectedDemandIndex = DemandIndex;
            this.lastSelectedDemandEmpireIndex = DemandEmpireIndex;
            this.lastExtractorGuid = extractorGuid;

            // A selection counts only when both its index and its empire index are set. A
            // grievance or demand selection takes precedence over an extractor.
            if ((this.lastSelectedGrievanceIndex != -1 && this.lastSelectedGrievanceEmpireIndex != -1) ||
                (this.lastSelectedDemandIndex != -1 && this.lastSelectedDemandEmpireIndex != -1))
            {
                preferedMode = DiplomaticScreenMode.Crisis;
                strong = extractorChanged;
            }
            else if (!otherEmpireIsEliminated && this.lastExtractorGuid != SimulationEntityGUID.Zero)
            {
                preferedMode = DiplomaticScreenMode.Trade;
                strong = extractorChanged;
            }
            else
            {
                var currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
                if (currentCursor is DiplomaticCursor_Trade)
                {
                    // This preference is weak, so it opens Trade only when Refresh has no current
                    // tab to keep.
                    preferedMode = DiplomaticScreenMode.Trade;
                    strong = false;
                }
                else
                {
                    // Prioritize the mode with the biggest notification.
                    DiplomaticScreenMode mode = DiplomaticScreenMode.None;
                    DiplomaticNotificationType notificationType = DiplomaticNotificationType.None;

                    int allPanelsLength = allPanels?.Length ?? 0;

                    // Sequential loop on purpose to enforce this enum order 
                    for (int i = 0; i < allPanelsLength; i++)
                    {
                        // This local shadows the field currentMode inside the loop only; the field
                        // is used again after the loop.
                        DiplomaticScreenMode currentMode = (DiplomaticScreenMode)i;
                        // Skips modes without a panel and tabs that the negotiation group marks as
                        // not interactive. Because of the strict comparison, the lower mode wins a
                        // tie. If no tab has a level above None, the mode stays None.
                        if (this.allPanels[i] != null && this.negociationGroup.IsTabInteractive(currentMode))
                        {
                            DiplomaticNotificationType type = WindowsUtils.DiplomaticNotificationsController.GetNotificationType(currentMode, otherEmpireIndex);
                            if (type > notificationType)
                            {
                                mode = currentMode;
                                notificationType = type;
                            }
                        }
                    }

                    preferedMode = mode;
                    strong = false;
                }
            }

            // During an empire switch, a current tab that is still interactive overrides every
            // choice above, weakly, so the new empire opens on the same tab.
            if (isSwitchingOtherEmpire && this.negociationGroup.IsTabInteractive(currentMode))
            {
                preferedMode = currentMode;
                strong = false;
            }

            // Fallback: just access the first interactive page.
            if (preferedMode == DiplomaticScreenMode.None)
            {
                preferedMode = this.negociationGroup.AnyInteractiveTab();
                strong = false;
            }
        }

        /// <summary>
        /// Steps a grievance or demand cursor back when its selected entry no longer stands in the
        /// relation details, for example once the grievance or demand is gone. True when the cursor
        /// was stepped back: the new cursor refreshes the screen again, so this refresh stops.
        /// </summary>
        private bool ResetSelectionIfNeeded()
        {
            var currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
            DiplomaticCursorSnapshot.Data cursorData = Snapshots.DiplomaticCursorSnapshot.PresentationData;
            bool isSelectionGone = false;
            // Only a grievance or demand cursor with a non-negative index is checked; any other
            // cursor is never stepped back here.
            if (currentCursor is DiplomaticCursor_SelectedGrievance && cursorData.GrievanceIndex >= 0)
            {
                // The list depends on which side owns the grievance: the local list when the
                // grievance empire is the local one, otherwise the other empire's list. Example:
                // with GrievanceIndex 3 and a list of 3 entries, index 3 lies past the end, so the
                // selection is gone.
                ArrayWithFrame<DiplomaticGrievanceInfo> grievanceInfo = (cursorData.GrievanceEmpireIndex == cursorData.MyEmpireIndex) ? cursorData.RelationDetails.LocalGrievanceInfo : cursorData.RelationDetails.OtherGrievanceInfo;
                isSelectionGone = grievanceInfo == null || grievanceInfo.Data == null || cursorData.GrievanceIndex >= grievanceInfo.Data.Length;
            }
            else if (currentCursor is DiplomaticCursor_SelectedDemand && cursorData.DemandIndex >= 0)
            {
                // Same rule for demands, keyed on the demand empire index.
                ArrayWithFrame<DiplomaticDemandInfo> demandInfo = (cursorData.DemandEmpireIndex == cursorData.MyEmpireIndex) ? cursorData.RelationDetails.LocalDemandInfo : cursorData.RelationDetails.OtherDemandInfo;
                isSelectionGone = demandInfo == null || demandInfo.Data == null || cursorData.DemandIndex >= demandInfo.Data.Length;
            }

            if (isSelectionGone)
            {
                currentCursor.Back();
            }

            return isSelectionGone;
        }

        /// <summary>
        /// Switches the visible tab. It hides the old panel, shows and refreshes the new one,
        /// animates the background to the new panel's preferred height, and keeps the negotiation
        /// group, notifications, tutorial and cursor in step. currentMode is written last, so the
        /// tutorial's closed notice receives the old mode, which is None on a first opening.
        /// </summary>
        private void SetCurrentMode(DiplomaticScreenMode mode)
        {
            // WarResolution has no tab of its own, so it is logged and shown as Crisis.
            if (mode == DiplomaticScreenMode.WarResolution)
            {
                Diagnostics.LogError($"DiplomaticScreenMode {mode} is not valid.");
                mode = DiplomaticScreenMode.Crisis;
            }

            IDiplomaticPanel panel = allPanels[(int)mode];
            // A mode without a panel leaves the open tab as it is and sets the negotiation group's
            // selection back to that tab.
            if (null == panel)
            {
                Diagnostics.LogError("DiplomaticScreenMode '{0}' is not implemented!", mode);
                this.negociationGroup.SetCurrentMode(this.currentMode);
                return;
            }

            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            // When a tab was open, the cursor is reset to the plain diplomatic cursor for this
            // empire unless it is already a selected-empire cursor, and the old panel is hidden at
            // once.
            if (this.currentMode != DiplomaticScreenMode.None)
            {
                if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedEmpire))
                {
                    Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(otherEmpireIndex);
                }

                this.allPanels[(int)this.currentMode]?.Hide(instant: true);
            }

            // The new panel shows with its transition, while the old one was hidden instantly.
            panel.Show(instant: false);

            // Read
            WindowsUtils.DiplomaticNotificationsController.NotifyDiplomaticModeRead(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, mode);

            // Animate panel height.
            this.panelBackgroundHeightAnimator.AnimateTo(panel.PreferredHeight, false);

            // Refresh Blips
            negociationGroup.SetCurrentMode(mode);

            Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyTabClosed(currentMode);
            Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyTabOpened(mode);

            Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyCrisisSelectionWindowClosed();
            Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyTradeSelectionWindowClosed();

            // Forced right after Show so that the new panel draws the current snapshot data at
            // once.
            panel.RefreshNow();

            // Entering Trade switches to the trade cursor unless an extractor cursor is already
            // active, in which case that cursor stays.
            if (mode == DiplomaticScreenMode.Trade)
            {
                if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedExtractor))
                {
                    Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticTradeCursor(otherEmpireIndex);
                }
            }

            this.currentMode = mode;
        }

        #endregion

        #region Groups

        /// <summary>
        /// Fills the local side: colour, name, badges with their timeouts, and AI feedbacks, which
        /// are shown and refreshed only when the local empire is not human-controlled.
        /// </summary>
        private void RefreshMyGroup()
        {
            ref readonly EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
            int myEmpireIndex = empireInfo.EmpireIndex;
            
            this.myAvatarBackground.Color = Utils.GameUtils.GetEmpireColor(myEmpireIndex, EmpireColor.Primary);

            this.myName.Text = Utils.GameUtils.GetMajorEmpireAvatarName(myEmpireIndex);

            // Badges
            ref readonly DiplomaticEmpireSummary localSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
            this.myBadges.Refresh(localSummary.Badges, localSummary.BadgesTimeOut);

            // AI Feedbacks
            bool AIGroupVisible = !empireInfo.IsControlledByHuman;
            this.myAiFeedbacks.UITransform.VisibleSelf = AIGroupVisible;
            if (AIGroupVisible)
            {
                this.myAiFeedbacks.Refresh(empireInfo.Archetypes, empireInfo.Biases, empireInfo.PersonaStrengthDefinitions);
            }
        }

        /// <summary>
        /// Fills the other empire's side from its game snapshot entry at the cursor's other empire
        /// index. Badges and AI feedbacks depend on whether the relation summary is fully known.
        /// The navigation arrows are interactive only when a valid empire exists in their
        /// direction.
        /// </summary>
        private void RefreshTheirGroup()
        {
            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
            ref readonly EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[otherEmpireIndex];
            bool isKnownByUs = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex].IsFullyKnown();

            this.theirFactionName.Text = DataUtils.GetTitle(empireInfo.CurrentFactionDefinitionName);

            // Era name.
            EraDefinition EraDefinition = Utils.GameUtils.GetEraDefinitionFromEmpireIndex(otherEmpireIndex);
            EraUIMapper eraImages = DataUtils.GetUIMapper<EraUIMapper>(EraDefinition.Name);
            // A missing era mapper shows an error text naming the era instead of leaving the label
            // empty.
            this.theirEraName.Text = eraImages?.EraFullName ?? TextUtils.ErrorText($"Missing UIMapper for EraDefinition: {EraDefinition.Name}.");

            // Affinity.
            UITexture affinityImage = UITexture.None;

            GameplayOrientation orientation = Utils.GameUtils.GetGameplayOrientation(empireInfo.CurrentFactionDefinitionName);
            // With no orientation, the picto texture stays None, and the picto is hidden just
            // below.
            if (orientation != GameplayOrientation.None)
            {
                var UIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(orientation);
                affinityImage = UIMapper?.GetImage(UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
            }

            // Picto (Faction Banner Background)
            this.theirAffinityPicto.Texture = affinityImage;
            this.theirAffinityPicto.UITransform.VisibleSelf = (affinityImage != UITexture.None);

            // Empire Switch
            this.empireToggle.Refresh(empireInfo.EmpireIndex);

            // AI Group.
            bool AIGroupVisible = !empireInfo.IsControlledByHuman && isKnownByUs;
            this.theirAiFeedbacks.UITransform.VisibleSelf = AIGroupVisible;
            if (isKnownByUs)
            {
                this.theirAiFeedbacks.Refresh(empireInfo.Archetypes, empireInfo.Biases, empireInfo.PersonaStrengthDefinitions);
            }

            this.theirFamePennant.Refresh(otherEmpireIndex, false);

            // Era Stars.
            int visibleStars = this.theirEraStarsTable.FixedLinesCount * 2;

            // With no era star requirement, both the star table and its fallback are hidden.
            if (empireInfo.EraStarsRequirement > 0)
            {
                Utils.GameUtils.EraStars.RefreshEraGoals(this.theirEraStarsTable.UITransform, this.theirEraStarsFallbackTransform, this.theirEraStarsFallbackLabel, this.theirEraStars, this.theirEraStarSample, visibleStars, (int)empireInfo.EraStarsRequirement, (int)empireInfo.EraStarsCount);
            }
            else
            {
                this.theirEraStarsTable.UITransform.VisibleSelf = false;
                this.theirEraStarsFallbackTransform.VisibleSelf = false;
            }

            // Name
            this.theirAvatarBackground.Color = empireInfo.PrimaryColor;

            this.theirName.Text = Utils.GameUtils.GetMajorEmpireAvatarName(otherEmpireIndex);

            // Badges
            this.theirBadges.UITransform.VisibleSelf = isKnownByUs;
            if (isKnownByUs)
            {
                this.theirBadges.Refresh(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireDiplomaticSummary.Badges);
            }

            // Empire Navigation.
            this.nextEmpireTransform.InteractiveSelf = this.TryGetNextValidEmpireIndex(otherEmpireIndex, true, out int _);
            this.previousEmpireTransform.InteractiveSelf = this.TryGetNextValidEmpireIndex(otherEmpireIndex, false, out int _);
        }

        /// <summary>
        /// A navigation target must be a major empire index in range and not the local empire, and
        /// its relation summary must pass IsKnownByOwner and fail AnyEliminated.
        /// </summary>
        private bool CheckValidEmpireIndex(int empireIndex)
        {
            GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;

            if (empireIndex < 0 || empireIndex >= gameSnapshotData.NumberOfMajorEmpires)
            {
                return false;
            }

            int myEmpireIndex = gameSnapshotData.LocalEmpireInfo.EmpireIndex;
            if (empireIndex == myEmpireIndex)
            {
                return false;
            }

            ref readonly DiplomaticRelationSummaryInfo DiplomaticRelationSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[empireIndex];
            return DiplomaticRelationSummary.IsKnownByOwner() && !DiplomaticRelationSummary.AnyEliminated();
        }

        /// <summary>
        /// Steps from the current index, which is itself excluded, in one direction until a valid
        /// empire is found or the range ends; it does not wrap around. Example: with 4 major
        /// empires, the local empire at 1 and a current index of 3, a forward search fails at once.
        /// A backward search tests 2, rejects 1 as local and then tests 0. On failure it returns
        /// false with -1.
        /// </summary>
        private bool TryGetNextValidEmpireIndex(int currentEmpireIndex, bool checkForward, out int validEmpireIndex)
        {
            GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;

            if (checkForward)
            {
                currentEmpireIndex++;
            }
            else
            {
                currentEmpireIndex--;
            }

            while (currentEmpireIndex >= 0 && currentEmpireIndex < gameSnapshotData.NumberOfMajorEmpires)
            {
                if (this.CheckValidEmpireIndex(currentEmpireIndex))
                {
                    validEmpireIndex = currentEmpireIndex;
                    return true;
                }

                if (checkForward)
                {
                    currentEmpireIndex++;
                }
                else
                {
                    currentEmpireIndex--;
                }
            }

            validEmpireIndex = -1;
            return false;
        }

        #endregion

        #region Negociation Group

        /// <summary>
        /// Called by the negotiation group when the player picks a tab.
        /// </summary>
        private void NegociationGroup_TabSwitch(DiplomaticScreenMode mode)
        {
            this.SetCurrentMode(mode);
        }

        #endregion

        #region Panels

        /// <summary>
        /// A height change from the trade panel is ignored unless Trade is the open tab. A change
        /// from the open tab is passed on with true, where tab switches pass false.
        /// </summary>
        private void DiplomaticTradePanel_PreferredHeightChanged(float preferredHeight)
        {
            if (this.currentMode == DiplomaticScreenMode.Trade)
            {
                this.panelBackgroundHeightAnimator.AnimateTo(this.tradePanel.PreferredHeight, true);
            }
        }

        /// <summary>
        /// Same rule as for the trade panel, applied to the Crisis tab.
        /// </summary>
        private void DiplomaticCrisidPanel_PreferredHeightChanged(float preferredHeight)
        {
            if (this.currentMode == DiplomaticScreenMode.Crisis)
            {
                this.panelBackgroundHeightAnimator.AnimateTo(this.crisisPanel.PreferredHeight, true);
            }
        }

        #endregion

        #region DiplomaticAvatarDialogDirector

        /// <summary>
        /// Third-party subtitles are bound only while the screen is shown. Otherwise the request is
        /// logged and dropped.
        /// </summary>
        private void DiplomaticAvatarDialogDirector_DisplayThirdPersonSubtitle(Cyrotor.Mercury.Interop.DiplomaticTransaction diplomaticTransaction, bool isInitiator)
        {
            if (base.Shown == false)
            {
                Diagnostics.LogWarning($"[DiplomaticScreen] Records : Receiving DisplayThirdPersonSubtitle request while hidden");
                return;
            }

            this.theirThirdPartySubtitle.Bind(ref diplomaticTransaction);
        }

        /// <summary>
        /// Sends avatar sound events to the local or the other subtitle panel. Subtitles follow the
        /// UI setting and default to shown while the service is unresolved. A stopped sound clears
        /// the third-party subtitle even when subtitles are off.
        /// </summary>
        private void DiplomaticAvatarDialogDirector_SoundsEvent(object avatarDirector, DiplomaticAvatarSoundsEventArgs args)
        {
            if (base.Shown == false)
            {
                Diagnostics.LogWarning("Receiving SoundsEvent while hidden?");
                return;
            }

            DiplomaticScreen_SubtitlePanel displayTarget = (args.FromLocalAvatar) ? this.mySubtitle : this.theirSubtitle;
            bool displaySubtitles = this.uiSettingsService?.DisplayAvatarSubtitles ?? true;

            switch (args.Type)
            {
                case DiplomaticAvatarSoundsEventArgs.EventType.SoundStarted:
                    if (displaySubtitles)
                    {
                        displayTarget.Bind(args.Subtitle);
                    }
                    break;
                case DiplomaticAvatarSoundsEventArgs.EventType.SoundStopped:
                    if (displaySubtitles)
                    {
                        displayTarget.Unbind();
                    }

                    this.theirThirdPartySubtitle.Unbind();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// A move or resize of the third-party subtitle recomputes the margin of the other empire's
        /// subtitle.
        /// </summary>
        private void ThirdPartySubtitle_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            this.theirSubtitle.UpdateMarginForThirdPartySubtitle(theirThirdPartySubtitle);
        }

        /// <summary>
        /// A visibility change of the third-party subtitle recomputes the margin of the other
        /// empire's subtitle.
        /// </summary>
        private void ThirdPartySubtitle_VisibilityChange(UIAbstractShowable showable, VisibilityState previousState, VisibilityState nextState)
        {
            this.theirSubtitle.UpdateMarginForThirdPartySubtitle(theirThirdPartySubtitle);
        }

        /// <summary>
        /// Carries out the empire switch that Refresh starts. When the animation starts from its
        /// beginning while the screen is shown, the screen unbinds as for a hide but keeps the
        /// local avatar, binds the new other empire and refreshes at once. When it stops at its
        /// end, the show is finished and Dirtyfy is called. A stop midway does neither.
        /// </summary>
        private void RebindAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
        {
            if (!Shown)
            {
                return;
            }

            if (inProgress)
            {
                if (source.IsAtBeginning())
                {
                    Unbind_OnBeginHide(instant: true);
                    Unbind_OnEndHide(unbindMyAvatar: false);
                    Bind_OnBeginShow(bindMyAvatar: false, instant: false);
                    this.RefreshNow();
                }
            }
            else if (source.IsAtEnd())
            {
                Bind_OnEndShow();
                this.Dirtyfy();
            }
        }

        #region CloseButton

        /// <summary>
        /// Closing works by returning to the default cursor.
        /// </summary>
        private void CloseButton_LeftClick(IUIButton source)
        {
            Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
        }

        #endregion

        /// <summary>
        /// Searches forward from the empire currently bound. Nothing happens when no valid empire
        /// lies ahead.
        /// </summary>
        private void NextEmpireButton_LeftClick(IUIButton button)
        {
            if(this.TryGetNextValidEmpireIndex(this.lastOtherEmpireIndex, true, out int empireIndex))
            {
                Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(empireIndex);
            }
        }

        /// <summary>
        /// Searches backward from the empire currently bound. Nothing happens when no valid empire
        /// lies behind.
        /// </summary>
        private void PreviousEmpireButton_LeftClick(IUIButton button)
        {
            if (this.TryGetNextValidEmpireIndex(this.lastOtherEmpireIndex, false, out int empireIndex))
            {
                Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(empireIndex);
            }
        }
    }
}
