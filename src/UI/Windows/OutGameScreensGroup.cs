/*
 * Runs the out-of-game screens: the main menu, lobby and FTUX screens, a full-screen avatar
 * backdrop, and the external settings, saves and tutorial-video screens. Stack-managed screens are
 * recorded in openedWindows, whose last entry is the current screen, and showing one first hides
 * and removes the current one. Refresh picks a default screen from the game state and the runtime
 * state machine's current state, but only when the state changed or nothing is current. So an exit
 * that hides the current screen leads the next Refresh to choose again. PostLoad must run first,
 * because it resolves the windows that Refresh and input handling use.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Windows.Utils.ButtonLegend;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Windows
{
    using static Cyrotor.Mercury.Application;
    public class OutGameScreensGroup : WindowsGroup
    {
        private IRuntimeService runtimeService;

        private FullScreenAvatarWindow fullScreenAvatarWindow;
        private UIWindow mainMenuScreen;
        private FTUXScreen ftuxScreen;
        private UIWindow lobbyScreen;
        private PerformanceList<UIWindow> externalScreens;

        /// <summary>
        /// Screens shown through this group or reported by an external screen's VisibilityChange,
        /// in the order added; the avatar window and, outside OpenDev, the G2GConnectionScreen are
        /// never added.
        /// </summary>
        private List<UIWindow> openedWindows = new List<UIWindow>();

        private UIWindow CurrentWindow
        {
            get
            {
                if (openedWindows.Count == 0)
                {
                    return null;
                }

                return openedWindows[openedWindows.Count - 1];
            }
        }

        /// <summary>
        /// Game state last acted on by Refresh. ShowWindow refuses to show anything while it is
        /// InGame, and external visibility changes are ignored while it is None, Loading or InGame.
        /// </summary>
        private WindowsSharedData.GameState currentState;

        /// <summary>
        /// Set by OnOpenDevIntroFinished; until then, with OpenDev in the OutGame state, Refresh
        /// only plays the intro video.
        /// </summary>
        private bool introWatched = false;

        public override void PostLoad()
        {
            base.PostLoad();

            this.runtimeService = Services.GetService<IRuntimeService>();
            this.runtimeService.RuntimeChange += this.RuntimeService_RuntimeChange;

            this.externalScreens.Add(WindowsUtils.GetWindow<SystemSettingsScreen>());
            this.externalScreens.Add(WindowsUtils.GetWindow<LoadSavesScreen>());
            this.externalScreens.Add(WindowsUtils.GetWindow<TutorialVideosScreen>());

            // Listening to each external screen lets openedWindows follow them when other code
            // opens or closes them.
            for (int i = 0; i < this.externalScreens.Count; ++i)
            {
                this.externalScreens.Data[i].VisibilityChange += this.ExternalScreen_VisibilityChange;
            }

            fullScreenAvatarWindow = GetWindow<FullScreenAvatarWindow>();
            ftuxScreen = GetWindow<FTUXScreen>();

            // Command-line flags choose which windows serve as main menu and lobby; OpenDev takes
            // precedence over Press, and with neither flag MainMenuScreen and LobbyScreen are
            // used.
            if (CommandLineArguments.OpenDev)
            {
                mainMenuScreen = GetWindow<G2GConnectionScreen>();
                lobbyScreen = GetWindow<TGAMenuScreen>();
            }
            else if (CommandLineArguments.Press)
            {
                mainMenuScreen = GetWindow<ScenariosMenuScreen>();
                lobbyScreen = GetWindow<LobbyScreen>();
            }
            else
            {
                mainMenuScreen = GetWindow<MainMenuScreen>();
                lobbyScreen = GetWindow<LobbyScreen>();
            }
        }

        /// <summary>
        /// Undoes PostLoad's subscriptions; the null checks cover external screens that were never
        /// resolved.
        /// </summary>
        public override void PreUnload()
        {
            this.mainMenuScreen = null;
            this.lobbyScreen = null;
            this.ftuxScreen = null;
            this.fullScreenAvatarWindow = null;

            for (int i = 0; i < this.externalScreens.Count; ++i)
            {
                if (this.externalScreens.Data[i] != null)
                {
                    this.externalScreens.Data[i].VisibilityChange -= this.ExternalScreen_VisibilityChange;
                }
            }

            if (this.runtimeService != null)
            {
                this.runtimeService.RuntimeChange -= this.RuntimeService_RuntimeChange;
                this.runtimeService = null;
            }

            base.PreUnload();
        }

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            // An exit event hides the current screen and is consumed, unless that screen is the
            // avatar, FTUX or main menu screen. Once hidden, the screen leaves openedWindows and
            // the next Refresh may show the state's default screen again.
            if (inputEvent.IsExitEvent()
                && CurrentWindow != null)
            {
                if (CurrentWindow is FullScreenAvatarWindow || CurrentWindow == this.ftuxScreen || CurrentWindow == this.mainMenuScreen)
                {
                    return false; // We are already on top so do not catch the input to maybe let other window do something with it
                }

                HideWindow(CurrentWindow);

                return true;
            }

            return false;
        }

        public override void ShowWindow(UIWindow window, bool instant = false)
        {
            // Uses the state from the last Refresh, so a screen requested while in game is logged
            // and dropped.
            if (currentState == WindowsSharedData.GameState.InGame)
            {
                Diagnostics.LogWarning($"Cannot show '{window.GetType().Name}' while InGame.");
                return;
            }

            // These windows are shown alongside the current screen without hiding it and without
            // entering openedWindows.
            if (window is FullScreenAvatarWindow)
            {
                base.ShowWindow(window, instant);
                return;
            }
            
            if (window is G2GConnectionScreen && !CommandLineArguments.OpenDev)
            {
                base.ShowWindow(window, instant);
                return;
            }

            if (CurrentWindow != null)
            {
                // Re-showing the current screen does nothing; any other current screen is hidden
                // instantly before the new one appears.
                if (window == CurrentWindow)
                {
                    return;
                }

                HideWindow(CurrentWindow, instant: true);
            }

            base.ShowWindow(window, instant);

            this.openedWindows.Add(window);
        }

        public override void HideWindow(UIWindow window, bool instant = false)
        {
            if (window is FullScreenAvatarWindow)
            {
                base.HideWindow(window, instant);
                return;
            }

            if (window is G2GConnectionScreen && !CommandLineArguments.OpenDev)
            {
                base.HideWindow(window, instant);
                return;
            }

            // Any other window is hidden only if it was recorded in openedWindows, so hiding an
            // untracked screen has no effect.
            if (this.openedWindows.Remove(window))
            {
                base.HideWindow(window, instant);
            }
        }

        public override void Refresh(WindowsSharedData data)
        {
            base.Refresh(data);

            // Don't do any state changes here as it can trigger infinite loops.

            if (data.CurrentGameState == WindowsSharedData.GameState.Loading)
            {
                // Loading hides every window instantly on each refresh and returns before the
                // state bookkeeping, so currentState keeps its previous value.
                HideAllWindows(instant: true);

                return;
            }

            // Until the OpenDev intro finishes, the OutGame flow stops here. The video is started
            // only when the full-screen video window is not already shown, so later refreshes do
            // not restart it.
            if (CommandLineArguments.OpenDev
                && data.CurrentGameState == WindowsSharedData.GameState.OutGame
                && !this.introWatched)
            {
                if (!WindowsUtils.GetWindow<FullScreenVideoWindow>().Shown)
                {
                    // The first time, the registry value reads false, so the video plays without a
                    // skip button and the value is set to true; on later runs it reads true and
                    // the skip button is offered.
                    bool useSkipButton = global::Cyrotor.Framework.Application.Registry.GetValue(global::Cyrotor.Mercury.Registers.CanSkipOpenDevIntroVideo, false);
                    if (!useSkipButton)
                    {
                        global::Cyrotor.Framework.Application.Registry.SetValue(global::Cyrotor.Mercury.Registers.CanSkipOpenDevIntroVideo, true);
                    }
                    FullScreenVideoWindow.Play("OpenDev_Intro.webm", useSkipButton, null, OnOpenDevIntroFinished);
                }

                return;
            }

            // Screens are chosen only on a state change or when nothing is current. For example,
            // after an exit closes the lobby in Staging, CurrentWindow is null and the next
            // refresh reopens the lobby if the runtime state still asks for it.
            if (this.currentState != data.CurrentGameState
                || this.CurrentWindow == null)
            {
                currentState = data.CurrentGameState;

                if (currentState == WindowsSharedData.GameState.None || currentState == WindowsSharedData.GameState.Loading || currentState == WindowsSharedData.GameState.InGame)
                {
                    HideAllWindows(instant: false);
                    return;
                }

                // For any state that reaches this point, the avatar window is shown first as a
                // backdrop, and the FTUX screen receives the new state before a screen is picked.
                ShowWindow(this.fullScreenAvatarWindow);

                this.ftuxScreen.SetGameState(this.currentState);

                if (this.currentState == WindowsSharedData.GameState.OutGame)
                {
                    bool shouldShowHeaderFooter = false;
                    // The cast relies on the state machine's current state being a
                    // RuntimeState_OutGame whenever the game state is OutGame. The main menu wins;
                    // otherwise FTUX is shown only when no header and footer are requested, and if
                    // they are, no screen is shown in this pass.
                    if (((RuntimeState_OutGame)this.runtimeService.Runtime.FiniteStateMachine.CurrentState).ShouldShowMainMenu(out shouldShowHeaderFooter))
                    {
                        this.ShowWindow(this.mainMenuScreen);
                    }
                    else if (!shouldShowHeaderFooter)
                    {
                        this.ShowWindow(this.ftuxScreen);
                    }
                }
                else if (this.currentState == WindowsSharedData.GameState.Staging)
                {
                    bool shouldShowHeaderFooter = false;
                    // In Staging the lobby is shown when the runtime state asks for it, or when it
                    // asks only for header and footer and the FTUX screen is not already shown.
                    if (((RuntimeState_Staging)this.runtimeService.Runtime.FiniteStateMachine.CurrentState).ShouldShowLobby(out shouldShowHeaderFooter))
                    {
                        this.ShowWindow(this.lobbyScreen);
                    }
                    else if (shouldShowHeaderFooter && !this.ftuxScreen.Shown)
                    {
                        this.ShowWindow(this.lobbyScreen);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the intro as done, sends the out-game view started audio event and dirties the
        /// windows service, so a later refresh can move past the intro branch.
        /// </summary>
        private void OnOpenDevIntroFinished()
        {
            this.introWatched = true;

            Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.OutGameViewStarted);

            WindowsUtils.WindowsService.Dirtyfy();
        }

        private void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
        {
            if (LoadingScreen.Visible)
            {
                return;
            }
        }

        /// <summary>
        /// Keeps openedWindows in step with external screens opened or closed by other code, but
        /// only in the out-of-game states that use it.
        /// </summary>
        private void ExternalScreen_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
        {
            if (currentState == WindowsSharedData.GameState.None
                || currentState == WindowsSharedData.GameState.Loading
                || currentState == WindowsSharedData.GameState.InGame)
            {
                return;
            }

            UIWindow uiWindow = showable as UIWindow;

            if (ftuxScreen.Shown && uiWindow is TutorialVideosScreen)
            {
                // Tutorial video open FTUX when close.
                return;
            }

            // A newly shown external screen replaces the current one, which is hidden instantly. A
            // closing external screen is removed only when it is current, and any other change is
            // ignored.
            if (uiWindow.Shown && CurrentWindow != uiWindow)
            {
                if (CurrentWindow != null)
                {
                    HideWindow(CurrentWindow, instant: true);
                }

                this.openedWindows.Add(uiWindow);
            }
            else if (!uiWindow.Shown && CurrentWindow == uiWindow)
            {
                this.openedWindows.Remove(uiWindow);
            }
        }
    }
}
