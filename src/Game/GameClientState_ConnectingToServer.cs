/*
 * Establishes the client's connection to the session's game server through a message handshake. It
 * waits until the session has a server identifier, then sends a connection message and waits up to
 * two seconds for a response, retrying only on timeout for up to thirty attempts while reporting
 * loading progress. The final connection state chooses the next state: a connection moves on
 * according to session mode, while failure or timeout moves to the disconnected state with a
 * popup. Begin creates a sender and a receiver subscribed to message 0x3001 for this state only,
 * and End returns them.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Represents when a game client is connecting to a game server.
    /// </summary>
    internal class GameClientState_ConnectingToServer : GameClientState
    {
        #region Constructors

        public GameClientState_ConnectingToServer(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion
        #region Protected Routines
        
        /// <summary>
        /// Written into every connection message; it is false here, so overriding it changes only
        /// that flag.
        /// </summary>
        protected virtual bool ReconnectAfterRehost => false;
        
        #endregion
        #region Private Properties

        private IMessageSender messageSender;

        private IMessageReceiver messageReceiver;

        private INetworkingService networkingService;

        #endregion

        public override void Begin(params object[] parameters)
        {
            // Base.
            base.Begin(parameters);

            // INetworkingService.
            this.networkingService = Services.GetService<INetworkingService>();

            // Initialize MessageController.
            this.messageSender = this.networkingService.CreateMessageSender();
            this.messageReceiver = this.networkingService.CreateMessageReceiver();
            // This receiver is separate from GameClient's, so the connection response is read here
            // only while this state runs.
            this.messageReceiver.SubscribeToMessages(new short[] { 0x3001 });
        }

        /// <summary>
        /// Releases only what Begin created; each field is nulled so a second End does nothing.
        /// </summary>
        public override void End(bool abort)
        {
            // Base.
            base.End(abort);

            // Shutdown MessageController.
            if (this.networkingService != null)
            {
                if (this.messageSender != null)
                {
                    this.networkingService.ReleaseMessageController(this.messageSender);
                    this.messageSender = null;
                }

                if (this.messageReceiver != null)
                {
                    this.networkingService.ReleaseMessageController(this.messageReceiver);
                    this.messageReceiver = null;
                }

                this.networkingService = null;
            }
        }

        #region Routines

        protected override IEnumerator DoRun(params object[] parameters)
        {
            // Base.
            yield return base.DoRun();

            // Unblock.
            while (this.GameClient.Session.GameServerIdentifier == NetworkIdentifier.Zero)
            {
                yield return null;
            }

            // The network identifier of the game server to connect to.
            NetworkIdentifier gameServerIdentifier = this.GameClient.Session.GameServerIdentifier;

            // Connect to the game server...
            const int maxConnectionAttempts = 30;
            int attempts = 0;

            // Only a timeout repeats; success or a refusal stops the loop at once. For example,
            // timing out every time gives 30 attempts of about two seconds each, roughly a minute,
            // and then the timed-out popup showing 30.
            do
            {
                ++attempts;
                yield return this.DoConnect(gameServerIdentifier);
                // Reports attempts against 30, for example 3 of 30 after the third try; the call
                // after the loop sets progress to full whatever the outcome.
                LoadingScreen.SetProgress(nameof(GameClientState_ConnectingToServer) + '.' + nameof(DoConnect), attempts, maxConnectionAttempts);
            }
            while (this.GameClient.GameClientConnectionState == GameClientConnectionState.ConnectionToServerHasTimedOut && attempts < maxConnectionAttempts);
            
            LoadingScreen.SetProgress(nameof(GameClientState_ConnectingToServer) + '.' + nameof(DoConnect), 1f);

            // Any state other than the three handled here throws.
            switch (this.GameClient.GameClientConnectionState)
            {
                case GameClientConnectionState.ConnectedToServer:
                    this.GameClient.Session.Metadata.SetMetadata("GameClientConnected", true);
                    this.OnConnectionEstablished(this.GameClient.Session.SessionMode);
                    break;

                case GameClientConnectionState.ConnectionToServerHasFailed:
                {
                    Diagnostics.LogWarning("Connection to server {0} failed.", gameServerIdentifier);

                    // Attach error popup as a state parameter.
                    ExceptionPopup popupParameter = new ExceptionPopup("%GameClientError.ConnectionToServerFailed");

                    this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), popupParameter);
                    break;
                }
                case GameClientConnectionState.ConnectionToServerHasTimedOut:
                {
                    Diagnostics.LogWarning("Connection to server {0} timed out after {1} attempts.", gameServerIdentifier, attempts);

                    // Attach error popup as a state parameter.
                    ExceptionPopup popupParameter = new ExceptionPopup("%GameClientError.ConnectionToServerTimedOut", new LocalizedStringParameter { FloatValue = attempts });

                    this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), popupParameter);
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Single player goes straight to starting the game and skips authentication; multiplayer
        /// authenticates first.
        /// </summary>
        protected virtual void OnConnectionEstablished(SessionMode sessionMode)
        {
            switch (sessionMode)
            {
                case SessionMode.SinglePlayer:
                    this.GameClient.PostStateChange(typeof(GameClientState_StartGame));
                    break;

                case SessionMode.Multiplayer:
                    this.GameClient.PostStateChange(typeof(GameClientState_Authentication));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Sets ConnectingToServer, sends one connection message and polls the receiver once per
        /// frame until two seconds of wall-clock time pass. Any other message read meanwhile is
        /// consumed and discarded. A response sets ConnectedToServer or ConnectionToServerHasFailed
        /// from its Success flag; no response leaves ConnectionToServerHasTimedOut for DoRun's loop
        /// to retry.
        /// </summary>
        private IEnumerator DoConnect(NetworkIdentifier lobbyOwnerIdentifier)
        {
            // Update client state.
            this.GameClient.GameClientConnectionState = GameClientConnectionState.ConnectingToServer;

            // Send message.
            GameClientConnectionMessage gameClientConnectionMessage = new GameClientConnectionMessage(ReconnectAfterRehost);
            this.messageSender.SendMessage(gameClientConnectionMessage, lobbyOwnerIdentifier);

            const int connectionTimeoutSeconds = 2;
            DateTime connectionSentDateTime = DateTime.Now;

            // Check server connection response.
            while ((DateTime.Now - connectionSentDateTime).TotalSeconds < connectionTimeoutSeconds)
            {
                if (this.messageReceiver.TryReceiveMessage(out Message message))
                {
                    // Connection Response.
                    if (message is GameServerConnectionResponseMessage connectionResponseMessage)
                    {
                        // Update client state.
                        this.GameClient.GameClientConnectionState = connectionResponseMessage.Success ? GameClientConnectionState.ConnectedToServer : GameClientConnectionState.ConnectionToServerHasFailed;

                        // Exit.
                        yield break;
                    }
                }

                yield return null;
            }

            // Update client state.
            this.GameClient.GameClientConnectionState = GameClientConnectionState.ConnectionToServerHasTimedOut;
        }

        #endregion
    }
}
