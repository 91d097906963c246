/*
 * Turns the popups queued on the runtime state machine's current state into modal messages, one at
 * a time, and caches the saves, settings and video windows. OnRuntimeStateChanged moves the
 * PopupEnqueued subscription to the new state and shows whatever is already queued.
 * OnRuntimeStatePopupChanged displays the queue head through MessageModalWindow, and a button
 * click disposes that popup with the chosen result, dequeues it and shows the next. Refresh only
 * hides everything while loading, and FillSharedData sets ShouldHideHelpLayer while a video window
 * is up. PostLoad must resolve the modal window before any popup is shown.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics.Mathematics;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyrotor.Mercury.UI.Windows
{
    public class SystemFullscreenGroup : FullscreenGroup
    {
        /// <summary>
        /// The runtime state whose PopupEnqueued event is subscribed; the head of its Popups queue
        /// is what gets displayed.
        /// </summary>
        private RuntimeState currentRuntimeState;
        /// <summary>
        /// Popup currently displayed. currentPopupToken holds the MessageModalWindow handle used to
        /// cancel it, and NullToken means none is shown.
        /// </summary>
        private RuntimeStatePopup currentPopup;
        private int currentPopupToken = MessageModalWindow.NullToken;
        private MessageModalWindow messageModalWindow;
        private PauseMenuModalWindow pauseMenuModalWindow;
        private LoadSavesScreen loadSavesScreen;
        private SystemSettingsScreen systemSettingsScreen;
        private FullScreenVideoWindow fullScreenVideoWindow;
        private TwoThirdVideoWindow twoThirdVideoWindow;


        #region Load-Unload Callbacks

        private void LoadRuntimeStatePopupManager()
        {
            this.messageModalWindow = GetWindow<MessageModalWindow>();
        }

        /// <summary>
        /// Clearing the state before calling OnRuntimeStatePopupChanged makes that call take its
        /// else branch and cancel a displayed popup; messageModalWindow is cleared only afterwards
        /// because the cancel needs it.
        /// </summary>
        private void UnloadRuntimeStatePopupManager()
        {
            if (this.currentRuntimeState != null)
            {
                this.currentRuntimeState.PopupEnqueued -= this.OnRuntimeStatePopupChanged;
                this.currentRuntimeState = null;

                this.OnRuntimeStatePopupChanged();
            }

            this.messageModalWindow = null;
        }

        #endregion

        /// <summary>
        /// Callback when a RuntimeStatePopup is enqueued. Determine if we need to create a message modal window.
        /// </summary>
        private void OnRuntimeStatePopupChanged()
        {
            // Nothing happens while the head is already displayed, so later popups wait. For
            // example, with queue [A] and A shown, enqueuing B leaves A as head; when A is
            // answered it is dequeued and this method shows B. A different head cancels the
            // current message first.
            if (this.currentRuntimeState != null && this.currentRuntimeState.Popups != null && this.currentRuntimeState.Popups.Count > 0)
            {
                if (this.currentRuntimeState.Popups.Peek() != this.currentPopup)
                {
                    this.messageModalWindow.Cancel(this.currentPopupToken);
                    this.currentPopup = null;
                    this.currentPopupToken = MessageModalWindow.NullToken;

                    this.currentPopup = this.currentRuntimeState.Popups.Peek();

                    this.currentPopupToken = MessageModalWindow.ShowMessage(this.CreateMessage(this.currentPopup));
                }
            }
            else if (this.currentPopup != null)
            {
                // The queue is empty or missing but a popup is still displayed, so its message is
                // cancelled and the tracking fields are reset.
                this.messageModalWindow.Cancel(this.currentPopupToken);
                this.currentPopup = null;
                this.currentPopupToken = MessageModalWindow.NullToken;
            }
        }

        /// <summary>
        /// The click callback forwards the choice to OnPopupButtonClicked, then returns
        /// closeWindowOnClick to the button.
        /// </summary>
        private MessageBoxButton.Data CreateButtonData(MessageBox.Choice choice, bool closeWindowOnClick = true, bool isDismiss = false)
        {
            return new MessageBoxButton.Data(choice, () => { this.OnPopupButtonClicked(choice); return closeWindowOnClick; }, isDismiss);
        }

        /// <summary>
        /// Maps the popup's button set to buttons in display order, with the affirmative choice
        /// last. Cancel is the dismiss button in OkCancel, RetryCancel and YesNoCancel, and
        /// CopyToClipboard and Quit are created with closeWindowOnClick false.
        /// </summary>
        private MessageModalWindow.Message CreateMessage(RuntimeStatePopup popup)
        {
            MessageBoxButton.Data[] buttons = null;

            switch (popup.Buttons)
            {
                case RuntimeStatePopupButtons.Ok:
                    {
                        buttons = new MessageBoxButton.Data[1];
                        buttons[0] = this.CreateButtonData(MessageBox.Choice.Ok, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.OkCancel:
                    {
                        buttons = new MessageBoxButton.Data[2];
                        buttons[0] = this.CreateButtonData(MessageBox.Choice.Cancel, true, true);
                        buttons[1] = this.CreateButtonData(MessageBox.Choice.Ok, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.OkCopyToClipboard:
                    {
                        buttons = new MessageBoxButton.Data[2];
                        buttons[0] = CreateButtonData(MessageBox.Choice.CopyToClipboard, false, false);
                        buttons[1] = CreateButtonData(MessageBox.Choice.Ok, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.Quit:
                    {
                        buttons = new MessageBoxButton.Data[1];
                        buttons[0] = CreateButtonData(MessageBox.Choice.Quit, false, false);
                        break;
                    }
                case RuntimeStatePopupButtons.RetryCancel:
                    {
                        buttons = new MessageBoxButton.Data[2];
                        buttons[0] = this.CreateButtonData(MessageBox.Choice.Cancel, true, true);
                        buttons[1] = CreateButtonData(MessageBox.Choice.Retry, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.YesNo:
                    {
                        buttons = new MessageBoxButton.Data[2];
                        buttons[0] = CreateButtonData(MessageBox.Choice.No, true, false);
                        buttons[1] = CreateButtonData(MessageBox.Choice.Yes, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.YesNoCancel:
                    {
                        buttons = new MessageBoxButton.Data[3];
                        buttons[0] = this.CreateButtonData(MessageBox.Choice.Cancel, true, true);
                        buttons[1] = CreateButtonData(MessageBox.Choice.No, true, false);
                        buttons[2] = CreateButtonData(MessageBox.Choice.Yes, true, false);
                        break;
                    }
                case RuntimeStatePopupButtons.AbortRetryIgnore:
                    {
                        break;
                    }
                // Note: Update this file if you add any.
                default:
                    throw new System.NotImplementedException();
            }
            return new MessageModalWindow.Message
            {
                    Title = popup.Title,
                    Description = popup.Message,
                    Buttons = buttons,
                    Popup = true,
            };
        }

        private void OnPopupButtonClicked(MessageBox.Choice result)
        {
            if (this.currentPopup != null)
            {
                // Copying returns before Dispose, so the popup stays queued and displayed.
                if (result == MessageBox.Choice.CopyToClipboard)
                {
                    TextUtils.CopyTextToClipboard(this.currentPopup.Message);
                    return;
                }

                // Any other choice disposes the popup with that result. It is dequeued only if it
                // is still the queue head, so a click on a popup that is no longer at the head
                // cannot remove a different one.
                this.currentPopup.Dispose(result);

                // Removing handled popup from queue
                if (this.currentRuntimeState != null && this.currentRuntimeState.Popups != null && this.currentRuntimeState.Popups.Count > 0 &&
                    this.currentRuntimeState.Popups.Peek() == this.currentPopup)
                {
                    this.currentRuntimeState.Popups.Dequeue();
                    this.currentPopup = null;
                    this.currentPopupToken = MessageModalWindow.NullToken;

                    // Show the next queued popup, if any.
                    this.OnRuntimeStatePopupChanged();
                }
            }
            else
            {
                global::Cyrotor.UI.Diagnostics.LogWarning("Callback called on an Popup even though that Popup should be disposed already.");
            }
        }

        #region Overriden UIWindowGroup Methods

        public override void PostLoad()
        {
            base.PostLoad();

            this.LoadRuntimeStatePopupManager();

            this.loadSavesScreen = WindowsUtils.GetWindow<LoadSavesScreen>();
            this.systemSettingsScreen = WindowsUtils.GetWindow<SystemSettingsScreen>();
            this.fullScreenVideoWindow = WindowsUtils.GetWindow<FullScreenVideoWindow>();
            this.twoThirdVideoWindow = WindowsUtils.GetWindow<TwoThirdVideoWindow>();
        }

        public override void PreUnload()
        {
            this.UnloadRuntimeStatePopupManager();

            this.loadSavesScreen = null;
            this.systemSettingsScreen = null;
            this.fullScreenVideoWindow = null;
            this.twoThirdVideoWindow = null;

            base.PreUnload();
        }

        /// <summary>
        /// The pause menu window is held only between presentation start and shutdown.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            this.pauseMenuModalWindow = WindowsUtils.GetWindow<PauseMenuModalWindow>();

           return base.OnPresentationStarted();
        }

        public override void OnPresentationShuttingDown()
        {
            this.pauseMenuModalWindow = null;

            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// The subscription moves from the old state to the new one, and a state that is not a
        /// RuntimeState leaves currentRuntimeState null. The immediate call shows a popup that was
        /// queued before this group started listening.
        /// </summary>
        public override void OnRuntimeStateChanged(FiniteState newState)
        {
            base.OnRuntimeStateChanged(newState);

            if (this.currentRuntimeState != null)
            {
                this.currentRuntimeState.PopupEnqueued -= this.OnRuntimeStatePopupChanged;
            }

            this.currentRuntimeState = newState as RuntimeState;

            if (this.currentRuntimeState != null)
            {
                this.currentRuntimeState.PopupEnqueued += this.OnRuntimeStatePopupChanged;
                this.OnRuntimeStatePopupChanged();
            }
        }

        public override void Refresh(WindowsSharedData data)
        {
            // Loading hides every window instantly; in any other state this method leaves window
            // visibility unchanged.
            if (data.CurrentGameState == WindowsSharedData.GameState.Loading)
            {
                this.HideAllWindows(instant: true);

                return;
            }
        }

        internal override void FillSharedData(ref WindowsSharedData data)
        {
            base.FillSharedData(ref data);

            // The help layer is flagged hidden while either the full-screen or the two-thirds
            // video window is shown.
            data.ShouldHideHelpLayer = this.fullScreenVideoWindow.Shown || this.twoThirdVideoWindow.Shown;
        }
        #endregion
    }
}
