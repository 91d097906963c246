/*
 * Drives the in-game HUD overlay windows, wiring the notification and mandatory controllers to the
 * banners that listen to them and choosing each overlay's visibility on every Refresh from the
 * shared window data. The calls run in a fixed order: PostLoad loads the controllers, looks up
 * windows and registers listeners, and OnPresentationStarted activates the in-game input map and
 * subscribes to actions and snapshot events. OnPresentationShuttingDown and PreUnload undo those
 * two steps. Input actions toggle the pause menu and cycle the control banner's technology,
 * society and religion popups, moving the emulated virtual cursor to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Graphics.Profile;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;

using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Renderers;
using Cyrotor.Mercury.UI.Windows;

using static Cyrotor.Path;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Windows
{
    public class InGameOverlaysGroup : WindowsGroup, IPauseMenuController
    {
        /// <summary>
        /// The order of the values sets the cycling order for NextSelection and PreviousSelection,
        /// and None takes part in the cycle. Count is not a panel: it is the modulus of that cycle,
        /// so any new panel must go before it. For example, with Count equal to 4, stepping forward
        /// from Religion (3) gives (3 + 1) % 4 = 0, which is None.
        /// </summary>
        private enum PopupPanel
        {
            None = 0,
            Technology,
            Society,
            Religion,

            Count,
        }

        /// <summary>
        /// These controllers are created with the group rather than in PostLoad, so the public
        /// controller properties never return null. The diplomatic controller is not loaded or
        /// unloaded here; it only receives presentation start, shutdown and empire-change calls.
        /// </summary>
        private NotificationsController notificationsController = new NotificationsController();
        private MandatoriesController mandatoriesController = new MandatoriesController();
        private IntrusivesController intrusivesController = new IntrusivesController();
        private DiplomaticNotificationsController diplomaticNotificationsController = new DiplomaticNotificationsController();

        private NotificationBanner notificationBanner;
        private MandatoryBanner mandatoryBanner;
        private EndTurnWindow endTurnWindow;
        private EmpireScreen empireScreen;
        private ControlBanner controlBanner;
        private CivicsScreen civicsScreen;
        private PauseMenuModalWindow pauseScreen;
        private ReligionTenetsScreen tenetsScreen;
        private TechnologyScreen technologyScreen;
        private ToastBanner toastBanner;
        private ControlBannerTechnologyPopup technologyPopup;
        private ControlBannerSocietyPopup societyPopup;
        private ControlBannerReligionPopup religionPopup;
        private Cyrotor.Mercury.Input.InputEmulationManager inputEmulationManager;
        private Cyrotor.Mercury.PlayerProfile.IPlayerProfileService playerProfileService;
        private bool wasSaving = false;

        /// <summary>
        /// Each ID stays Zero until OnPresentationStarted replaces it with a real subscription, and
        /// OnPresentationShuttingDown calls Unsubscribe on all three.
        /// </summary>
        private ActionSubscriptionID togglePauseActionId = ActionSubscriptionID.Zero;
        private ActionSubscriptionID nextSelectionActionId = ActionSubscriptionID.Zero;
        private ActionSubscriptionID previousSelectiondActionId = ActionSubscriptionID.Zero;

        /// <summary>
        /// The group serves as its own pause-menu controller through the public TogglePauseMenu.
        /// </summary>
        public IPauseMenuController PauseMenuController { get { return this; } }
        public INotificationsController NotificationsController { get { return this.notificationsController; } }
        public IMandatoriesController MandatoriesController { get { return this.mandatoriesController; } }
        public IIntrusivesController IntrusiveController { get { return this.intrusivesController; } }
        public IDiplomaticNotificationsController DiplomaticNotificationsController { get { return this.diplomaticNotificationsController; } }

        public override void PostLoad()
        {
            base.PostLoad();

            // The controllers are loaded before any listener is registered on them below.
            this.notificationsController.Load();
            this.mandatoriesController.Load();
            this.intrusivesController.Load();

            // These four windows are found through the group's own GetWindow. The screens and
            // popups further down are found through WindowsUtils.
            this.notificationBanner = this.GetWindow<NotificationBanner>();
            this.mandatoryBanner = this.GetWindow<MandatoryBanner>();
            this.endTurnWindow = this.GetWindow<EndTurnWindow>();
            this.toastBanner = this.GetWindow<ToastBanner>();

            // The intrusives controller listens to both notifications and mandatories, while the
            // diplomatic controller listens to mandatories only.
            this.notificationsController.RegisterListener(this.notificationBanner);
            this.notificationsController.RegisterListener(this.intrusivesController);
            this.notificationsController.RegisterListener(this.toastBanner);
            this.mandatoriesController.RegisterListener(this.mandatoryBanner);
            this.mandatoriesController.RegisterListener(this.endTurnWindow);
            this.mandatoriesController.RegisterListener(this.intrusivesController);
            this.mandatoriesController.RegisterListener(this.diplomaticNotificationsController);

            this.empireScreen = WindowsUtils.GetWindow<EmpireScreen>();
            this.controlBanner = WindowsUtils.GetWindow<ControlBanner>();
            this.civicsScreen = WindowsUtils.GetWindow<CivicsScreen>();
            this.pauseScreen = WindowsUtils.GetWindow<PauseMenuModalWindow>();
            this.tenetsScreen = WindowsUtils.GetWindow<ReligionTenetsScreen>();
            this.technologyScreen = WindowsUtils.GetWindow<TechnologyScreen>();

            this.technologyPopup = WindowsUtils.GetWindow<ControlBannerTechnologyPopup>();
            this.societyPopup = WindowsUtils.GetWindow<ControlBannerSocietyPopup>();
            this.religionPopup = WindowsUtils.GetWindow<ControlBannerReligionPopup>();

            // The profile service is fetched here because OnPresentationStarted subscribes to its
            // NotificationRaised event, and OnPresentationShuttingDown unsubscribes from it.
            this.playerProfileService = Services.GetService<IPlayerProfileService>();
        }

        public override void PreUnload()
        {
            // References are dropped and listeners unregistered before the controllers are
            // unloaded. The controllers unload in the reverse of their PostLoad order, and the
            // base class runs last.
            this.empireScreen = null;
            this.controlBanner = null;
            this.civicsScreen = null;
            this.pauseScreen = null;
            this.tenetsScreen = null;
            this.technologyScreen = null;
            this.technologyPopup = null;
            this.religionPopup = null;
            this.societyPopup = null;

            this.notificationsController.UnregisterAllClients();
            this.mandatoriesController.UnregisterAllListeners();

            this.notificationBanner = null;
            this.mandatoryBanner = null;
            this.endTurnWindow = null;

            this.intrusivesController.Unload();
            this.mandatoriesController.Unload();
            this.notificationsController.Unload();

            base.PreUnload();
        }

        /// <summary>
        /// This runs as a coroutine. The base presentation start finishes first, and only then are
        /// input and events hooked up.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
            // The cast gives null if the service is some other implementation.
            // RequestControlBannerState calls this manager without checking for null.
            this.inputEmulationManager = Services.GetService<Cyrotor.Mercury.Input.IInputEmulationService>() as Cyrotor.Mercury.Input.InputEmulationManager;

            // The context name must match the one passed to Deactivate in
            // OnPresentationShuttingDown.
            actionMappingService.Activate("Presentation.UI.InGame"
               , 200
               , 11);

            // Each handler fires only on the Started state of its action.
            this.togglePauseActionId = actionMappingService.Subscribe(TogglePauseMenu, InputAction.TogglePause.ToActionName(), ActionState.Started);
            this.nextSelectionActionId = actionMappingService.Subscribe(NextSelection, InputAction.NextSelection.ToActionName(), ActionState.Started);
            this.previousSelectiondActionId = actionMappingService.Subscribe(PreviousSelection, InputAction.PreviousSelection.ToActionName(), ActionState.Started);
			
			// Both sources go to the same handler, and that handler always re-reads the
			// notification banner snapshot rather than any event payload.
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged += NotificationBannerSnapshot_PresentationDataChanged;
			this.playerProfileService.NotificationRaised += NotificationBannerSnapshot_PresentationDataChanged;

            // If the snapshot was refreshed before this subscription existed, its event has
            // already fired. Calling the handler once here catches the notifications up.
            if (Snapshots.NotificationBannerSnapshot.HasBeenRefreshedSinceStarted)
            {
                NotificationBannerSnapshot_PresentationDataChanged();
            }

            this.notificationsController.OnPresentationStarted();
            this.mandatoriesController.OnPresentationStarted();
            this.intrusivesController.OnPresentationStarted();
            this.diplomaticNotificationsController.OnPresentationStarted();
        }

        public override void OnPresentationShuttingDown()
        {
            // Shutdown runs in the reverse of start: controllers first, then the event handlers,
            // the notification list, the action subscriptions and the input map, with the base
            // class last.
            this.diplomaticNotificationsController.OnPresentationShuttingDown();
            this.notificationsController.OnPresentationShuttingDown();
            this.intrusivesController.OnPresentationShuttingDown();
            this.mandatoriesController.OnPresentationShuttingDown();
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= NotificationBannerSnapshot_PresentationDataChanged;
            playerProfileService.NotificationRaised -= NotificationBannerSnapshot_PresentationDataChanged;
            this.notificationsController.Clear();

            IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
            this.togglePauseActionId.Unsubscribe();
            this.nextSelectionActionId.Unsubscribe();
            this.previousSelectiondActionId.Unsubscribe();
            actionMappingService.Deactivate("Presentation.UI.InGame");

            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Notifications are cleared so that none from the previous local empire stay on screen.
        /// The next snapshot change refills them for the new empire index.
        /// </summary>
        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);

            this.notificationsController.Clear();
            this.diplomaticNotificationsController.OnLocalEmpireChanged();
        }

        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);

            // Only the notifications controller is told about cursor changes.
            this.notificationsController.OnCursorChange(cursor);
        }

        public override void SpecificUpdate()
        {
            base.SpecificUpdate();

            // The intrusives controller is updated only once it is loaded, which happens in
            // PostLoad and is undone in PreUnload.
            if (this.intrusivesController.IsLoaded)
            {
                this.intrusivesController.SpecificUpdate();
            }
        }

        /// <summary>
        /// Intrusive windows are refreshed before any of the hide guards below. HideAllWindows
        /// skips those windows, so the intrusives controller keeps control of them even when
        /// everything else is hidden.
        /// </summary>
        public override void Refresh(WindowsSharedData data)
        {
            base.Refresh(data);

            if (this.intrusivesController.IsLoaded)
            {
                this.intrusivesController.Refresh(data);
            }

            // Before the end of loading or when not in game : do not show the inGameoverlayWindows
            if (data.CurrentGameState != WindowsSharedData.GameState.InGame || !data.HasPresentationStarted)
            {
                // Only this guard hides instantly. The other guards below use the default,
                // non-instant hide.
                this.HideAllWindows(true);
                return;
            }

            // Hide all windows if camera sequence is running.
            if (Services.GetService<IUIService>().IsCameraSequenceRunning)
            {
                this.HideAllWindows();
                return;
            }

            // Hide all windows if we are in timemap cursor (for instance integration cinematic).
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null && Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is TimemapCursor)
            {
                this.HideAllWindows();
                return;
            }

            // The end-game window is null-checked because the lookup may find none.
            EndGameWindow endGameWindow = WindowsUtils.GetWindow<EndGameWindow>();
            if (endGameWindow != null && endGameWindow.Shown)
            {
                this.HideAllWindows();
                return;
            }

            // The pause state is read once, so every window in this pass sees the same value.
            bool showPauseWindow = pauseScreen.Shown;
            for (int windowIndex = 0; windowIndex < windows.Length; windowIndex++)
            {
                UIWindow window = windows[windowIndex];
                UserInstructionWindow userInstructionsWindow = window as UserInstructionWindow;

                // The User Instruction Window is updated even when the game is paused.
                if (userInstructionsWindow != null)
                {
                    // User instruction windows flagged ShownWhileGamePaused are left alone. The
                    // others are soft-hidden while the pause menu is up and soft-shown otherwise.
                    if (!userInstructionsWindow.ShownWhileGamePaused)
                    {
                        if (showPauseWindow)
                        {
                            userInstructionsWindow.SoftHide();
                        }
                        else
                        {
                            userInstructionsWindow.SoftShow();
                        }
                    }
                }
                else if (showPauseWindow)
                {
                    // The pause menu and the options window stay as they are.
                    if (!(window is PauseMenuModalWindow) && !(window is InGameOptionsWindow))
                    {
                        // Hide in game windows
                        window.UpdateWindowVisibility(false, true);
                    }
                }
                else
                {
                    // Overlay windows learn the full-screen state before the type checks below set
                    // their visibility.
                    IInGameOverlayWindow inGameOverlayWindow = window as IInGameOverlayWindow;
                    if (inGameOverlayWindow != null)
                    {
                        inGameOverlayWindow.NotifyFullScreenVisible(data.AnyInGameFullScreenOpened);
                    }

                    if (window is MenuBanner) // Update the lower-left menu banner just before the rest of the UI.
                    {
                        MenuBanner menuBanner = window as MenuBanner;
                        menuBanner.UpdateWindowVisibility(data.HasPresentationStarted, false);
                        // The banner itself stays visible, but its buttons are hidden while any
                        // in-game full screen is open.
                        menuBanner.ForceButtonsVisibility(!data.AnyInGameFullScreenOpened);
                    }
                    else if (window is EraStarCompletionBanner)
                    {
                        window.UpdateWindowVisibility(ShouldShowEraStarCompletionBanner(data), false);
                    }
                    else if (window is EmpireBanner)
                    {
                        window.UpdateWindowVisibility(data.HasPresentationStarted, false);
                    }
                    else if (window is AffinitiesBanner)
                    {
                        window.UpdateWindowVisibility(ShouldShowAffinitiesBanner(data), false);
                    }
                    else if (window is ManagementBanner)
                    {
                        // See ShouldShowManagementBanner, which hides this banner under
                        // empire-diplomacy and battle-report cursors.
                        window.UpdateWindowVisibility(ShouldShowManagementBanner(data), false);
                    }
                    else if (window is NotificationBanner)
                    {
                        this.notificationBanner.UpdateWindowVisibility(data.HasPresentationStarted && !data.AnyInGameFullScreenOpened, false);
                    }
                    else if (window is ToastBanner)
                    {
                        this.toastBanner.UpdateWindowVisibility(data.HasPresentationStarted && !data.AnyInGameFullScreenOpened, false);
                    }
                    else if (window is IIntrusiveWindow)
                    {
                        //Intrusive controller handles visibility	
                        continue;
                    }
                    else if (window is MandatoryBanner)
                    {
                        // This banner shows only while at least one mandatory is active and
                        // EndTurnWindow.IgnoreMandatories is off.
                        this.mandatoryBanner.UpdateWindowVisibility(ShouldShowMandatoryBanner(data), false);
                    }
                    else
                    {
                        ControlBanner controlBanner = window as ControlBanner;
                        if (controlBanner != null) // Update the control banner just before the others.
                        {
                            // The control banner decides for itself through ShouldBeShown, gated
                            // only by the presentation having started.
                            controlBanner.UpdateWindowVisibility(data.HasPresentationStarted && controlBanner.ShouldBeShown(), false);
                        }
                        else if (window is ControlBannerReligionPopup)
                        {
                            // Each popup appears only while the control banner's state matches it
                            // and that popup's full screen is hidden, so the popup and its full
                            // screen are never shown together. The technology and society popups
                            // below follow the same rule.
                            window.UpdateWindowVisibility(data.HasPresentationStarted && this.controlBanner.State == ControlBanner.ControlBannerState.Religion && this.tenetsScreen.Hidden, false);
                        }
                        else if (window is ControlBannerSocietyPopup)
                        {
                            window.UpdateWindowVisibility(data.HasPresentationStarted && this.controlBanner.State == ControlBanner.ControlBannerState.Society && this.civicsScreen.Hidden, false);
                        }
                        else if (window is ControlBannerTechnologyPopup)
                        {
                            window.UpdateWindowVisibility(data.HasPresentationStarted && this.controlBanner.State == ControlBanner.ControlBannerState.Technology && this.technologyScreen.Hidden, false);
                        }
                        else if (window is EndTurnWindow)
                        {
                            window.UpdateWindowVisibility(data.HasPresentationStarted, false);
                        }
                        else if (window is MouseMarkersWindow)
                        {
                            window.UpdateWindowVisibility(data.HasPresentationStarted, false);
                        }
                        else if (window is TutorialWindow)
                        {
                            window.UpdateWindowVisibility(data.HasPresentationStarted, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This flips the pause window's current visibility. It is reached both from the
        /// TogglePause action handler and through IPauseMenuController.
        /// </summary>
        public void TogglePauseMenu()
        {
            this.pauseScreen.UpdateWindowVisibility(!this.pauseScreen.Shown, false);
        }

        internal override void FillSharedData(ref WindowsSharedData data)
        {
            base.FillSharedData(ref data);
            // When pauseScreen is null, the game counts as not paused; that is the case before
            // PostLoad and after PreUnload.
            data.IsGamePaused = pauseScreen?.Shown ?? false;
        }

        /// <summary>
        /// Intrusive windows are skipped because the intrusives controller owns their visibility. A
        /// null windows array is treated as empty.
        /// </summary>
        protected override void HideAllWindows(bool instant = false)
        {
            int count = this.windows?.Length ?? 0;
            for (int windowIndex = 0; windowIndex < count; windowIndex++)
            {
                UIWindow window = this.windows[windowIndex];

                if (window is IIntrusiveWindow)
                {
                    continue;
                }

                window.HideWindow(instant);
            }
        }

        // Action handlers

        private void TogglePauseMenu(ActionDefinition actionDefinition, ActionState actionState)
        {
            // This overload only adapts the action callback to the public toggle.
            TogglePauseMenu();
        }
        /// <summary>
        /// The era star banner needs a started presentation, no open full screen and no diplomatic
        /// cursor. It also needs no popup to be selected, since any state other than None from
        /// GetSelectedState hides it.
        /// </summary>
        private bool ShouldShowEraStarCompletionBanner(WindowsSharedData data)
        {
            if (!data.HasPresentationStarted)
            {
                return false;
            }

            if (data.AnyInGameFullScreenOpened)
            {
                return false;
            }

            if (data.CurrentCursor is BaseDiplomaticCursor)
            {
                return false;
            }

            if (GetSelectedState() != PopupPanel.None)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The management banner is hidden before the presentation starts, behind full screens and
        /// under the empire-diplomacy and battle-report cursors.
        /// </summary>
        private bool ShouldShowManagementBanner(WindowsSharedData data)
        {
            if (!data.HasPresentationStarted)
            {
                return false;
            }

            if (data.AnyInGameFullScreenOpened)
            {
                return false;
            }

            if (data.CurrentCursor is BaseDiplomaticCursorWithEmpire)
            {
                return false;
            }

            if (data.CurrentCursor is BattleReportCursor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The affinities banner also needs affinities enabled in the scenario. The current
        /// empire's faction must have at least one affinity definition, and the cursor must not be
        /// a diplomatic, religion or society one.
        /// </summary>
        private bool ShouldShowAffinitiesBanner(WindowsSharedData data)
        {
            if (!data.HasPresentationStarted)
            {
                return false;
            }

            if (!ScenarioUtils.AreAffinitiesEnabled)
            {
                return false;
            }

            if (data.AnyInGameFullScreenOpened)
            {
                return false;
            }

            if (data.CurrentCursor is BaseDiplomaticCursor)
            {
                return false;
            }

            if (data.CurrentCursor is ReligionCursor)
            {
                return false;
            }

            // The empire info is taken by reference, so only its faction definition name is read
            // here and nothing is copied.
            ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            if (Utils.GameUtils.GetFirstFactionAffinityDefinition(currentEmpireInfo.CurrentFactionDefinitionName) == null)
            {
                return false;
            }

            if (data.CurrentCursor is BaseSocietyCursor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The mandatory banner is hidden when mandatories are being ignored or when none is
        /// active.
        /// </summary>
        private bool ShouldShowMandatoryBanner(WindowsSharedData data)
        {
            if (!data.HasPresentationStarted)
            {
                return false;
            }

            if (EndTurnWindow.IgnoreMandatories)
            {
                return false;
            }

            if (!this.mandatoriesController.AnyActiveMandatory())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refresh returns true when the notifications changed. Only then is the windows service
        /// marked dirty, so unchanged snapshots trigger no redraw.
        /// </summary>
        private void NotificationBannerSnapshot_PresentationDataChanged()
        {
            if (this.notificationsController.Refresh(Snapshots.NotificationBannerSnapshot.PresentationData.Notifications, Snapshots.NotificationBannerSnapshot.PresentationData.EmpireIndex))
            {
                WindowsUtils.WindowsService.Dirtyfy();
            }
        }

        /// <summary>
        /// This steps forward through PopupPanel and skips panels whose button cannot be shown. For
        /// example, from None (0) it tries Technology (1); if that cannot be shown it goes on to
        /// Society (2). CanShowPopup always accepts None, so the loop always ends.
        /// </summary>
        private void NextSelection(ActionDefinition actionDefinition, ActionState actionState)
        {
            PopupPanel nextPanel = GetSelectedState();
            int panelCount = (int)PopupPanel.Count;
            do
            {
                nextPanel = (PopupPanel)(((int)nextPanel + 1) % panelCount);
            } while (!CanShowPopup(nextPanel));

            RequestControlBannerState(nextPanel);
        }

        private void PreviousSelection(ActionDefinition actionDefinition, ActionState actionState)
        {
            PopupPanel previousPanel = GetSelectedState();
            int panelCount = (int)PopupPanel.Count;
            do
            {
                // In C#, % keeps the sign of the left operand, so stepping back from None gives -1
                // % 4 = -1. The check below turns that into Count - 1 = 3, which is Religion.
                int index = ((int)previousPanel - 1) % panelCount;
                if (index < 0)
                {
                    index = panelCount - 1;
                }
                previousPanel = (PopupPanel)index;
            } while (!CanShowPopup(previousPanel));

            RequestControlBannerState(previousPanel);
        }

        private PopupPanel GetSelectedState()
        {
            // The state is null when no ControlBanner window is found, and that case maps to None.
            ControlBanner.ControlBannerState? state = WindowsUtils.GetWindow<ControlBanner>()?.State;

            if (state.HasValue)
            {
                switch (state.Value)
                {
                    case ControlBanner.ControlBannerState.Technology:
                        return global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Technology;
                    case ControlBanner.ControlBannerState.Society:
                        return global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Society;
                    case ControlBanner.ControlBannerState.Religion:
                        return global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Religion;
                    default:
                        return global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.None;
                }
            }
            else
            {
                return global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.None;
            }
        }

        /// <summary>
        /// Count and any other value outside the listed panels fall to default and return false, so
        /// the cycling loops never select them.
        /// </summary>
        private bool CanShowPopup(PopupPanel state)
        {
            switch (state)
            {
                case PopupPanel.None:
                    return true;
                case PopupPanel.Technology:
                    return ControlBanner.CanShowTechnologyButton();
                case PopupPanel.Society:
                    return ControlBanner.CanShowSocietyButton();
                case PopupPanel.Religion:
                    return ControlBanner.CanShowReligionButton();
                default:
                    return false;
            }
        }

        private void RequestControlBannerState(PopupPanel selectedScreen)
        {
            // The lookup only checks that a ControlBanner is registered. The requests below go to
            // the field cached in PostLoad.
            if (WindowsUtils.GetWindow<ControlBanner>() == null)
            {
                return;
            }

            // After the banner state is requested, the virtual cursor moves to match. It is
            // centred for None, and otherwise it snaps to the chosen popup's CursorSnapPosition.
            switch (selectedScreen)
            {
                case global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.None:
                    this.controlBanner.RequestNoneState();
                    this.inputEmulationManager.CenterVirtualCursor();
                    break;
                case global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Technology:
                    this.controlBanner.RequestTechnologyState();

                    this.inputEmulationManager.SnapVirtualCursorToScreenPosition(this.technologyPopup.CursorSnapPosition);
                    break;
                case global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Society:
                    this.controlBanner.RequestSocietyState();

                    this.inputEmulationManager.SnapVirtualCursorToScreenPosition(this.societyPopup.CursorSnapPosition);
                    break;
                case global::Cyrotor.Mercury.UI.Windows.InGameOverlaysGroup.PopupPanel.Religion:
                    this.controlBanner.RequestReligionState();

                    this.inputEmulationManager.SnapVirtualCursorToScreenPosition(this.religionPopup.CursorSnapPosition);
                    break;
                default:
                    break;
            }
        }
    }
}
