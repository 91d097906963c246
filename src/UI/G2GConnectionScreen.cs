/*
 * Shows a login form for the G2G player profile service: it collects a username and password,
 * passes them to IPlayerProfileService.Connect, and redraws from the service's connection status
 * and last response. PostLoad binds the service and wires the form's handlers, and every later
 * member relies on that service reference. OnBeginShow subscribes to the service's response events
 * and clears the form, and OnBeginHide unsubscribes, so responses are only handled while the
 * window is showing. Each response handler calls Dirtyfy, and Refresh then rebuilds group
 * visibility, interactivity, the wait animation and the error text from the current status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Changesets;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class G2GConnectionScreen : UIWindow
    {
        /// <summary>
        /// Exit events close the screen unless a connection attempt is in progress. It returns true
        /// in every case, so every input event reaches this window as caught, whether or not it
        /// closed.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (inputEvent.IsExitEvent() && playerProfileService.ConnectionStatus != PlayerProfileConnectionStatus.Connecting)
            {
                CloseG2GScreen();
            }

            return true;
        }

        protected override IEnumerator PostLoad()
        {
            // Handlers are wired only after the service is bound, because they and the show, hide
            // and refresh methods dereference playerProfileService.
            yield return Services.DoWaitForBindService<IPlayerProfileService>(new Action<IPlayerProfileService>(service => playerProfileService = service));

            // Subscribe to UI Events
            usernameTextField.TextValidation += UsernameTextField_TextValidation;
            usernameTextField.FocusLoss += UsernameTextField_FocusLoss;
            usernameTextField.KeyDown += UsernameTextField_KeyDown;
            passwordTextField.TextValidation += PasswordTextField_TextValidation;
            passwordTextField.FocusLoss += PasswordTextField_FocusLoss;
            passwordTextField.KeyDown += PasswordTextField_KeyDown;
            connectButton.LeftClick += ConnectButton_LeftClick;
            disconnectButton.LeftClick += DisconnectButton_LeftClick;
            closeButton.LeftClick += CloseButton_LeftClick;

            yield return base.PostLoad();
        }

        protected override void PreUnload()
        {
            // Unsubscribe UI Events
            usernameTextField.TextValidation -= UsernameTextField_TextValidation;
            usernameTextField.FocusLoss -= UsernameTextField_FocusLoss;
            usernameTextField.KeyDown -= UsernameTextField_KeyDown;
            passwordTextField.TextValidation -= PasswordTextField_TextValidation;
            passwordTextField.FocusLoss -= PasswordTextField_FocusLoss;
            passwordTextField.KeyDown -= PasswordTextField_KeyDown;
            connectButton.LeftClick -= ConnectButton_LeftClick;
            disconnectButton.LeftClick -= DisconnectButton_LeftClick;
            closeButton.LeftClick -= CloseButton_LeftClick;
            // Cleared after the UI handlers are removed, so any later Refresh or service callback
            // on this instance would find no service.
            playerProfileService = null;

            base.PreUnload();
        }

        protected override bool IsReadyForShowing()
        {
            // Shows only when the current view is named "OutGame". With no view, the
            // null-conditional gives null, the comparison is false and the window waits.
            return Services.GetService<IViewService>().View?.Name == "OutGame" && base.IsReadyForShowing();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // We need to know when G2G provides us with a response.
            playerProfileService.ConnexionUpdated += PlayerProfileService_ConnexionUpdated;
            playerProfileService.PlayerPersonaPosted += PlayerProfileService_ProfileUpdated;
            playerProfileService.PlayerPersonaGot += PlayerProfileService_ProfileUpdated;

            // A PasswordChar of '\0' means the typed password is shown unmasked, so the screen
            // closes itself. The rest of this method still runs after the close.
            if (passwordTextField.PasswordChar == '\0')
            {
                Diagnostics.LogError($"No password char set, everyone will see your G2G password! Skipping the {nameof(G2GConnectionScreen)} to show the {nameof(TGAMenuScreen)} directly.");
                CloseG2GScreen();
            }

            // Clean up input
            usernameTextField.ReplaceText(string.Empty);
            passwordTextField.ReplaceText(string.Empty);
            // Without this reset, a failure from an earlier showing would show in the error label
            // when the window reopens.
            connectionState = ResponseState.None;

            // Chosen once per showing: opened while connected gives the "already connected" text.
            // Otherwise the "just connected" text is set, and it stays if a connection then
            // succeeds while the window is open.
            bool isAlreadyConnected = playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connected;
            connectedDescription.Text = isAlreadyConnected
                ? "%G2GConnectionScreen_AlreadyConnectedDescription"
                : "%G2GConnectionScreen_JustConnectedDescription";
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            // We don't need to know about the responses anymore.
            playerProfileService.ConnexionUpdated -= PlayerProfileService_ConnexionUpdated;
            playerProfileService.PlayerPersonaPosted -= PlayerProfileService_ProfileUpdated;
            playerProfileService.PlayerPersonaGot -= PlayerProfileService_ProfileUpdated;
        }

        protected override void OnEndHide(bool instant)
        {
            // In case the player pressed on connect or disconnect several time in this panel while loading say we don't want this to happen again
            UITransform.InteractiveSelf = true;
            base.OnEndHide(instant);
        }

        protected override void Refresh()
        {
            base.Refresh();

            bool isConnected = playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connected;
            bool isConnecting = playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connecting;

            // Connected shows only the disconnect group. Any other status, Connecting included,
            // shows the connect group.
            disconnectGroup.VisibleSelf = isConnected;
            connectGroup.VisibleSelf = !isConnected;

            UITransform.InteractiveSelf = !isConnecting;
            pleaseWaitAnimation.VisibleSelf = isConnecting;
            if (!isConnected)
            {
                // Only a received response makes the label visible, because None is set whenever
                // the form is cleared or a connection starts.
                errorLabel.UITransform.VisibleSelf = connectionState != ResponseState.None;
                if (errorLabel.UITransform.VisibleSelf)
                {
                    // GameUtils.StringBuilder is shared, so it is cleared before the translated
                    // failure text is built in it.
                    GameUtils.StringBuilder.Clear();
                    connectionState.GenerateFailures().Translate(GameUtils.StringBuilder);
                    errorLabel.Text = GameUtils.StringBuilder.ToString();
                }
            }
        }

        private void CloseG2GScreen()
        {
            // With the OpenDev command-line flag, closing starts the staging state with the TGA
            // scenario and stays out-game, instead of only hiding this window.
            if (Cyrotor.Mercury.Application.CommandLineArguments.OpenDev)
            {
                RuntimeStateParameter runtimeStateParameter = new RuntimeStateScenarioParameter(TGAMenuScreen.OpenDevTGAScenarioName.ToString(), loadBank: false, stayInOutGame: true);
                Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), runtimeStateParameter);
            }
            else
            {
                WindowsUtils.HideWindow(this);
            }
        }

        private void StartConnection()
        {
            // The form is locked and the wait animation shown right away, before the service
            // reports Connecting, so the form cannot be submitted again in between.
            UITransform.InteractiveSelf = false;
            errorLabel.UITransform.VisibleSelf = false;
            pleaseWaitAnimation.VisibleSelf = true;

            connectionState = ResponseState.None;
            // Sends the cached username and password, which only the validation and focus-loss
            // handlers set. OnBeginShow clears the text fields but not these fields.
            playerProfileService.Connect(username, password);
            passwordTextField.ReplaceText(string.Empty);
        }

        private void UsernameTextField_TextValidation(IUITextField usernameTextField, string username)
        {
            this.username = username;
            // Pressing validate in the username field moves on to the password field instead of
            // connecting.
            passwordTextField.Focus();
        }

        private void UsernameTextField_FocusLoss(IUIControl usernameTextField)
        {
            username = this.usernameTextField.Text;
        }

        private void UsernameTextField_KeyDown(IUIControl usernameTextField, KeyCode keyCode)
        {
            // Tab in either field moves focus to the other one.
            if (keyCode == KeyCode.Tab)
            {
                passwordTextField.Focus();
            }
        }

        private void PasswordTextField_KeyDown(IUIControl passwordTextField, KeyCode keyCode)
        {
            if (keyCode == KeyCode.Tab)
            {
                usernameTextField.Focus();
            }
        }

        private void PasswordTextField_TextValidation(IUITextField passwordTextField, string password)
        {
            this.password = password;
            // Validating the password connects at once with the cached username.
            StartConnection();
        }

        private void PasswordTextField_FocusLoss(IUIControl passwordTextField)
        {
            password = this.passwordTextField.Text;
        }

        private void ConnectButton_LeftClick(IUIButton connectButton)
        {
            StartConnection();
        }

        private void DisconnectButton_LeftClick(IUIButton disconnectButton)
        {
            playerProfileService.Disconnect();
            // reset the description label text so next time we will show correct pannel
            connectedDescription.Text = "%G2GConnectionScreen_JustConnectedDescription";
            // Redraws so the connect group shows again.
            Dirtyfy();
        }

        private void CloseButton_LeftClick(IUIButton button)
        {
            CloseG2GScreen();
        }

        private void PlayerProfileService_ConnexionUpdated(ResponseState responseState)
        {
            // Kept for Refresh, which turns it into the error text when the player is not
            // connected.
            connectionState = responseState;
            Dirtyfy();
        }

        private void PlayerProfileService_ProfileUpdated(ResponseState responseState)
        {
            // Profile responses only cause a redraw. Their state is not stored, so they never
            // change the error text.
            Dirtyfy();
        }

        [SerializeField]
        private UITransform connectGroup;

        [SerializeField]
        private UITransform disconnectGroup;

        [SerializeField]
        private UITextField usernameTextField;

        [SerializeField]
        private UITextField passwordTextField;

        [SerializeField]
        private UIButton connectButton;

        [SerializeField]
        private UIButton disconnectButton;

        [SerializeField]
        private UITransform pleaseWaitAnimation;

        [SerializeField]
        private UILabel errorLabel;

        [SerializeField]
        private UILabel connectedDescription;

        [SerializeField]
        private UIButton closeButton;

        /// <summary>
        /// Bound in PostLoad and cleared in PreUnload. Every show, hide, refresh and handler method
        /// uses it in between.
        /// </summary>
        private IPlayerProfileService playerProfileService;

        /// <summary>
        /// Cached copies of the field text. They are updated on validation or focus loss, not on
        /// each keystroke.
        /// </summary>
        private string username;

        private string password;

        /// <summary>
        /// None means no connection response has arrived since the form was last cleared or a
        /// connection was started.
        /// </summary>
        private ResponseState connectionState;
    }
}
