/*
 * Authenticates the client to the session's game server in multiplayer. DoRun marks the connection
 * as authenticating and calls the authentication service fetched in Begin; the callback then
 * decides the next state. A valid result stores the handle, marks the client authenticated and
 * moves on to downloading the game. An invalid result or an error records the failure and moves to
 * the disconnected state with a popup.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Authentication;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Represents when a game (client) is requesting authentication before being able to continue.
    /// </summary>
    internal class GameClientState_Authentication : GameClientState
    {
        #region Constructors

        public GameClientState_Authentication(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion
        #region Private Properties

        /// <summary>
        /// Held only while this state is active: set in Begin and cleared in End.
        /// </summary>
        private IAuthenticationService authenticationService;

        #endregion

        public override void Begin(params object[] parameters)
        {
            // Base.
            base.Begin(parameters);

            // IAuthenticationService.
            this.authenticationService = Services.GetService<IAuthenticationService>();
        }

        public override void End(bool abort)
        {
            // Base.
            base.End(abort);

            // IAuthenticationService.
            this.authenticationService = null;
        }

        #region Routines

        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun();

            // Update state flag.
            this.GameClient.GameClientConnectionState = GameClientConnectionState.AuthenticatingToServer;

            // Request authentication to local game server.
            Diagnostics.Log("Requesting authentication...");

            // No game server identifier?
            if (this.GameClient.Session.GameServerIdentifier == NetworkIdentifier.Zero)
            {
                Diagnostics.LogError("Game server identifier is not valid (Zero).");

                // Reason is...
                ExceptionPopup popupParameter = new ExceptionPopup("%GameClientError.InvalidGameServerIdentifier");

                // End game client.
                this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), popupParameter);

                yield break;
            }

            // The outcome arrives through the callback, not through this routine, which ends here.
            this.authenticationService.AuthenticateTo(this.GameClient.Session.GameServerIdentifier, this.IAuthenticationService_AuthenticateToCallback);
        }

        /// <summary>
        /// Virtual so a derived state can choose a different step after success; here it goes to
        /// GameClientState_DownloadGame.
        /// </summary>
        protected virtual void OnAuthenticationSuccess()
        {
            this.GameClient.PostStateChange(typeof(GameClientState_DownloadGame));
        }

        #endregion

        #region Events Handlers

        private void IAuthenticationService_AuthenticateToCallback(AuthenticationResult authenticationResult, IAuthenticationHandle authenticationHandle)
        {
            switch (authenticationResult)
            {
                case AuthenticationResult.Valid:
                    {
                        // Set authentication handle.
                        this.GameClient.AuthenticationHandle = authenticationHandle;
                        this.GameClient.GameClientConnectionState = GameClientConnectionState.AuthenticatedToServer;
                        this.GameClient.Session.Metadata.SetMetadata("GameClientAuthenticated", true);
                        this.OnAuthenticationSuccess();
                    }
                    break;

                case AuthenticationResult.Invalid:
                case AuthenticationResult.ErrorOccurred:
                    Diagnostics.LogError("Authentication to server {0} failed: {1}", this.GameClient.Session.GameServerIdentifier, authenticationResult);
                    // Once in this failed state, GameClient also ignores later connection
                    // failures.
                    this.GameClient.GameClientConnectionState = GameClientConnectionState.AuthenticationToServerHasFailed;

                    // Reason is...
                    ExceptionPopup popupParameter = new ExceptionPopup("%GameClientError.AuthenticationFailed", new LocalizedStringParameter { StringValue = authenticationResult.ToString() });

                    // End game client.
                    this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), popupParameter);
                    break;

                // Waiting changes neither the connection state nor the metadata.
                case AuthenticationResult.Waiting:
                    // Do nothing.
                    break;

                // Any result outside the four handled values throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(authenticationResult), authenticationResult, null);
            }
        }

        #endregion
    }
}
