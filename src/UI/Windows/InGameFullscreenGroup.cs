/*
 * Allows at most one in-game fullscreen window at a time. Opening one first hides the previous one
 * instantly, and lastOpenedWindow records which window is open for exit input and for the shared
 * data flag. Refresh hides the group when the game or presentation is not running, during a camera
 * sequence, or under a diplomatic cursor, and it decides whether EndGameWindow shows. While the
 * presentation runs, sandbox snapshot changes mark the windows service dirty.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using static Cyrotor.Framework.Application;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
	using static Cyrotor.Mercury.UI.Utils;
    public class InGameFullscreenGroup : WindowsGroup
    {
        public bool AnyInGameFullScreenOpened
        {
            get
            {
                return this.lastOpenedWindow != null;
            }
        }


        /// <summary>
        /// The flag is static, so one call enables the end-game screen for every instance; nothing
        /// in this class sets it back to false.
        /// </summary>
        public static void AllowEndGameScreen()
        {
            InGameFullscreenGroup.canShowEndGameScreen = true;
        }


        public void HideAllFullscreens(bool instant = false)
        {
            this.HideAllWindows(instant);
        }


        public override void PostLoad()
        {
            base.PostLoad();
            // Subscribed here and removed in PreUnload. Removing a newly created delegate works
            // because delegates compare by target and method.
            Cyrotor.Mercury.Presentation.Presentation.PresentationChange += new Action<PresentationChangeEventArgs>(this.Presentation_PresentationChange);
        }


        public override void PreUnload()
        {
            Cyrotor.Mercury.Presentation.Presentation.PresentationChange -= new Action<PresentationChangeEventArgs>(this.Presentation_PresentationChange);
            base.PreUnload();
        }


        public override void Refresh(WindowsSharedData data)
        {
            base.Refresh(data);
            // Outside the game or before the presentation starts, everything is hidden instantly
            // and the end-game check is skipped.
            if (data.CurrentGameState != WindowsSharedData.GameState.InGame || !data.HasPresentationStarted)
            {
                this.HideAllWindows(true);
                return;
            }
            IUIService service = Services.GetService<IUIService>();
            if (service.IsCameraSequenceRunning)
            {
                this.HideAllWindows(false);
                return;
            }
            // Unlike the camera case, this branch does not return, so the EndGameWindow visibility
            // update below still runs.
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null && Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseDiplomaticCursor)
            {
                this.HideAllWindows(false);
            }
            
            WindowsUtils.UpdateWindowVisibility<EndGameWindow>(this.ShouldShowEndGameScreen(data), false);
        }


        public override void ShowWindow(UIWindow window, bool instant = false)
        {
            // The previous window is hidden instantly. HideWindow also clears lastOpenedWindow
            // before it is set to the new window.
            if (this.lastOpenedWindow != null)
            {
                this.HideWindow(this.lastOpenedWindow, true);
            }
            base.ShowWindow(window, instant);
            this.lastOpenedWindow = window;
        }


        public override void HideWindow(UIWindow window, bool instant = false)
        {
            base.HideWindow(window, instant);
            // Clears the record only when the hidden window is the current one, so hiding any
            // other window leaves it intact.
            if (this.lastOpenedWindow == window)
            {
                this.lastOpenedWindow = null;
            }
        }


        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }
            // The exit event is consumed only while a window is open; otherwise it falls through
            // as unhandled.
            if (inputEvent.IsExitEvent() && this.lastOpenedWindow != null)
            {
                WindowsUtils.HideWindow(this.lastOpenedWindow, false);
                return true;
            }
            return false;
        }


        public void OnNarrativeEventNotificationSelected()
        {
            this.HideAllWindows(false);
        }


        public void OnBigButtonPopupExtended()
        {
            this.HideAllWindows(false);
        }


        internal override void FillSharedData(ref WindowsSharedData data)
        {
            base.FillSharedData(ref data);
            // Publishes the same test as AnyInGameFullScreenOpened into the shared data.
            data.AnyInGameFullScreenOpened = (this.lastOpenedWindow != null);
        }


        private bool ShouldShowEndGameScreen(WindowsSharedData data)
        {
            // A techno or ancient-evil victory shows the screen at once, before the snapshot or
            // the AllowEndGameScreen flag is checked.
            EmpireEndGameStatus empireEndGameStatus = GameUtils.GetCurrentEmpireInfo().EmpireEndGameStatus;
            if (empireEndGameStatus == EmpireEndGameStatus.TechnoVictory || empireEndGameStatus == EmpireEndGameStatus.AncientEvilVictory)
            {
                return true;
            }
            // In every other case the snapshot must have refreshed since start and must not be in
            // post-end-game. Only then does a Success status, together with canShowEndGameScreen,
            // show the screen; for example, Success with the flag still false returns false.
            if (!Cyrotor.Mercury.Interop.Snapshots.EndGameSnapshot.HasBeenRefreshedSinceStarted)
            {
                return false;
            }
            if (Cyrotor.Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData.IsInPostEndGame)
            {
                return false;
            }
            if (Cyrotor.Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData.EndGameStatus == EndGameStatus.Success && InGameFullscreenGroup.canShowEndGameScreen)
            {
                return true;
            }
            return false;
        }


        private void OnOpenDevOutroFinished()
        {
            Registry.SetValue<bool>(Registers.CanSkipOpenDevOutroVideo, true);
            WindowsUtils.ShowWindow<ScenarioEndGameScreen>(false);
        }


        private void Presentation_PresentationChange(PresentationChangeEventArgs e)
        {
            // The sandbox handler is attached only between presentation start and shutdown, so
            // snapshot changes while the presentation is down are not observed.
            if (e.Action == PresentationChangeAction.Started)
            {
                Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationDataChanged += this.SandboxSnapshot_PresentationDataChanged;
                return;
            }
            if (e.Action == PresentationChangeAction.ShuttingDown)
            {
                Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationDataChanged -= this.SandboxSnapshot_PresentationDataChanged;
            }
        }


        private void SandboxSnapshot_PresentationDataChanged()
        {
            WindowsUtils.WindowsService.Dirtyfy();
        }


        private const string SandboxStateGameOver = "SandboxState_GameOver";


        private static bool canShowEndGameScreen = false;


        private UIWindow lastOpenedWindow;
    }
}
