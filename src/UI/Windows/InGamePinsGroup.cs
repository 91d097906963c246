/*
 * Controls the in-game pin windows and the mode background window on each Refresh. Everything is
 * hidden outside active play, during camera sequences and while the pause menu or end-game window
 * is shown. Otherwise pin windows are shown and their subsets refreshed, and the mode background
 * follows the current cursor.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Graphics.Profile;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.Interop;

using static Cyrotor.Path;
using Cyrotor.UI;
using Cyrotor.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Windows
{
    public class InGamePinsGroup : WindowsGroup
    {

        public override void Refresh(WindowsSharedData data)
        {
            base.Refresh(data);

            // Before the end of loading or when not in game : do not show the inGameoverlayWindows
            if (data.CurrentGameState != WindowsSharedData.GameState.InGame ||
                !data.HasPresentationStarted ||
                !data.HasUIPresentationStarted)
            {
                this.HideAllWindows(true);
                return;
            }

            // Hide all windows if camera sequence is running.
            if (Services.GetService<IUIService>().IsCameraSequenceRunning)
            {
                this.HideAllWindows();
                return;
            }

            // Hide all windows if pause menu is up
            if (WindowsUtils.GetWindow<PauseMenuModalWindow>().Shown)
            {
                this.HideAllWindows();
                return;
            }

            // Hide all windows if any end game window is up
            if (WindowsUtils.GetWindow<EndGameWindow>().Shown)
            {
                this.HideAllWindows();
                return;
            }

            for (int windowIndex = 0; windowIndex < this.windows.Length; windowIndex++)
            {
                UIWindow window = this.windows[windowIndex];

                if (window is PinsWindow)
                {
                    PinsWindow pinWindow = window as PinsWindow;
                    // Pin windows are shown on every refresh that passes the guards, and their
                    // subset activation is recomputed each time.
                    WindowsUtils.ShowWindow(pinWindow, false);
                    pinWindow.RefreshSubsetsActivation();
                }
                else if (window is ModeBackgroundWindow)
                {
                    window.UpdateWindowVisibility(this.ShouldShowModeBackgroundWindow(data), false);
                }
            }
        }

        /// <summary>
        /// The background is shown only under a religion cursor or a society cursor.
        /// </summary>
        private bool ShouldShowModeBackgroundWindow(WindowsSharedData data)
        {
            if (data.CurrentCursor is ReligionCursor)
            {
                return true;
            }

            if (data.CurrentCursor is BaseSocietyCursor)
            {
                return true;
            }

            return false;
        }
    }
}
