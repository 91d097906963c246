/*
 * Drives the client side of a game session. The constructor registers the client states on the
 * inherited finite state machine, with the bootstrapper as the initial state. DoStart wires up
 * networking, a message receiver subscribed to SubscribedMessages, and session membership events.
 * Each LateUpdate drains that receiver and reacts only to messages from the session's game server.
 * The connection state lives in one field, read and written through GameClientConnectionState,
 * whose setter raises GameClientConnectionStateChange only on a real change; the states and
 * Disconnect move it. DoShutdown undoes DoStart, disconnecting first so that the sender and
 * networking service still exist while the disconnection message goes out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Authentication;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Each registered state receives this instance and reaches the session, the connection state
    /// and PostStateChange through it.
    /// </summary>
    internal class GameClient : GameInterface
    {
        #region Constructor

        /// <summary>
        /// Registration order does not pick the starting state: RegisterInitialState marks the
        /// bootstrapper as initial, and the other states are entered when a running state posts a
        /// change to their type.
        /// </summary>
        public GameClient(Cyrotor.Mercury.Session.Session session) : base(session)
        {
            // ----------------------------------------------------------------
            // GameClientState
            // ----------------------------------------------------------------

            // GameClientState_Bootstrapper
            this.FiniteStateMachine.RegisterInitialState(new GameClientState_Bootstrapper(this));

            // GameClientState_Authentication
            this.FiniteStateMachine.RegisterState(new GameClientState_Authentication(this));

            // GameClientState_ConnectingToServer
            this.FiniteStateMachine.RegisterState(new GameClientState_ConnectingToServer(this));

            // GameClientState_DisconnectedFromServer
            this.FiniteStateMachine.RegisterState(new GameClientState_DisconnectedFromServer(this));

            // GameClientState_DownloadGame
            this.FiniteStateMachine.RegisterState(new GameClientState_DownloadGame(this));

            // GameClientState_GameStartedAndReady
            this.FiniteStateMachine.RegisterState(new GameClientState_GameStartedAndReady(this));

            // GameClientState_PlayingGame
            this.FiniteStateMachine.RegisterState(new GameClientState_PlayingGame(this));
            
            // GameClientState_Rehost_Authentication
            this.FiniteStateMachine.RegisterState(new GameClientState_Rehost_Authentication(this));
            
            // GameClientState_Rehost_ConnectingToServer
            this.FiniteStateMachine.RegisterState(new GameClientState_Rehost_ConnectingToServer(this));
            
            // GameClientState_Rehost_Initiate
            this.FiniteStateMachine.RegisterState(new GameClientState_Rehost_Initiate(this));

            // GameClientState_StartGame
            this.FiniteStateMachine.RegisterState(new GameClientState_StartGame(this));

            // GameClientState_WaitingForPlayers
            this.FiniteStateMachine.RegisterState(new GameClientState_WaitingForPlayers(this));
        }

        #endregion
        #region Events

        /// <summary>
        /// Raised from the GameClientConnectionState setter after the field already holds the new
        /// value, so handlers reading the property see the new state.
        /// </summary>
        public event EventHandler<GameClientConnectionStateChangeEventArgs> GameClientConnectionStateChange;

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the current state of this <see cref="GameClient"/>.
        /// </summary>
        public GameClientConnectionState GameClientConnectionState
        {
            get => this.gameClientConnectionState;
            set
            {
                // Assigning the current value again raises nothing. For example, a connection
                // retry goes from ConnectionToServerHasTimedOut to ConnectingToServer and back,
                // raising two events per attempt, while setting DisconnectedFromServer twice
                // raises one.
                if (this.gameClientConnectionState != value)
                {
                    this.gameClientConnectionState = value;
                    this.OnGameClientConnectionStateChange(new GameClientConnectionStateChangeEventArgs(this.gameClientConnectionState));
                }
            }
        }

        #endregion
        #region Internal Properties

        /// <summary>
        /// Set by the authentication state on a valid result; Disconnect revokes and clears it when
        /// leaving an authenticating or authenticated state.
        /// </summary>
        internal IAuthenticationHandle AuthenticationHandle { get; set; }

        #endregion
        #region Private Properties

        /// <summary>
        /// Created in DoStart and subscribed to SubscribedMessages; ProcessMessages stops draining
        /// once DoShutdown sets it to null.
        /// </summary>
        private IMessageReceiver MessageReceiver { get; set; }

        private IMessageSender MessageSender { get; set; }

        private INetworkingService NetworkingService { get; set; }

        #endregion

        /// <summary>
        /// Order matters here: Disconnect runs first because it sends through MessageSender and
        /// closes through NetworkingService, and both are released further down.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            // Disconnect from game server.
            this.Disconnect();

            // Unsubscribe from events.
            this.Session.MemberChange -= this.Session_MemberChange;

            // Shutdown networking services.
            if (this.NetworkingService != null)
            {
                // Detaching before the controllers are released means a later connection failure
                // no longer reaches this client.
                this.NetworkingService.ConnectionFailed -= this.INetworkingService_ConnectionFailed;

                if (this.MessageSender != null)
                {
                    this.NetworkingService.ReleaseMessageController(this.MessageSender);
                    this.MessageSender = null;
                }

                if (this.MessageReceiver != null)
                {
                    this.NetworkingService.ReleaseMessageController(this.MessageReceiver);
                    this.MessageReceiver = null;
                }

                this.NetworkingService = null;
            }

            // Shutdown FiniteStateMachine.
            this.FiniteStateMachine.StateChange -= this.FiniteStateMachine_StateChange;

            // Hosting sub-system may now shut down.
            yield return base.DoShutdown();
        }

        /// <summary>
        /// Because this is an iterator, the MissingServiceException below is thrown when the
        /// routine is first advanced, not when DoStart is called. The StateChange handler is
        /// attached before that check.
        /// </summary>
        public override IEnumerator DoStart()
        {
            // Start FiniteStateMachine.
            this.FiniteStateMachine.StateChange += this.FiniteStateMachine_StateChange;

            // Initialize networking services.
            this.NetworkingService = Services.GetService<INetworkingService>();

            if (this.NetworkingService == null)
            {
                throw new MissingServiceException(typeof(INetworkingService));
            }

            this.NetworkingService.ConnectionFailed += this.INetworkingService_ConnectionFailed;
            // MessageSender carries Disconnect's message, state reports and local sandbox
            // messages; both controllers go back to the service in DoShutdown.
            this.MessageSender = this.NetworkingService.CreateMessageSender();
            this.MessageReceiver = this.NetworkingService.CreateMessageReceiver();
            this.MessageReceiver.SubscribeToMessages(SubscribedMessages);

            // Subscribe to events.
            this.Session.MemberChange += this.Session_MemberChange;

            yield return base.DoStart();
        }

        /// <summary>
        /// Runs the base update first, then handles this frame's queued messages.
        /// </summary>
        public override void LateUpdate()
        {
            // Update base.
            base.LateUpdate();

            // Process messages.
            this.ProcessMessages();
        }

        protected virtual void OnGameClientConnectionStateChange(GameClientConnectionStateChangeEventArgs e)
        {
            this.GameClientConnectionStateChange?.Invoke(this, e);
        }

        /// <summary>
        /// Performs a stepwise teardown driven by the current state, where one block lowers the
        /// state so the next block matches. From AuthenticatedToServer it revokes the handle and
        /// drops to ConnectedToServer; the second block then sends GameClientDisconnectionMessage
        /// and closes the connection. Finally both metadata flags are set false and the state
        /// becomes DisconnectedFromServer. In single player only the metadata and the final state
        /// change run.
        /// </summary>
        private void Disconnect()
        {
            Diagnostics.Log("Disconnecting...");

            // Already disconnected.
            if (this.GameClientConnectionState == GameClientConnectionState.DisconnectedFromServer)
            {
                return;
            }

            // Disconnect from remote game server.
            if (this.Session.SessionMode == SessionMode.Multiplayer)
            {
                // Revoke legacy connection handle.
                if (this.GameClientConnectionState == GameClientConnectionState.AuthenticatingToServer || this.GameClientConnectionState == GameClientConnectionState.AuthenticatedToServer)
                {
                    if (this.AuthenticationHandle != null)
                    {
                        Diagnostics.Log("Revoking authentication handle...");
                        this.AuthenticationHandle.Revoke();
                        this.AuthenticationHandle = null;
                    }

                    // Back to square one.
                    this.GameClientConnectionState = GameClientConnectionState.ConnectedToServer;
                }

                // Disconnect from game server.
                if (this.GameClientConnectionState == GameClientConnectionState.ConnectingToServer || this.GameClientConnectionState == GameClientConnectionState.ConnectedToServer)
                {
                    // Stop networking.
                    if (this.Session.GameServerIdentifier != NetworkIdentifier.Zero)
                    {
                        // Send disconnection message.
                        Diagnostics.Log("Sending disconnection message...");
                        var gameClientDisconnectionMessage = new GameClientDisconnectionMessage();
                        this.MessageSender.SendMessage(gameClientDisconnectionMessage, this.Session.GameServerIdentifier);

                        // Close connection with the remote game server.
                        Diagnostics.Log("Closing P2P session with remote game server {0}...", this.Session.GameServerIdentifier);
                        this.NetworkingService.CloseConnection(this.Session.GameServerIdentifier, true);
                    }
                }
            }

            // Update session metadata.
            this.Session.Metadata.SetMetadata("GameClientAuthenticated", false);
            // Both flags are cleared even in single player, undoing the true values written by the
            // connecting and authentication states.
            this.Session.Metadata.SetMetadata("GameClientConnected", false);

            // Disconnected from remote game server.
            this.GameClientConnectionState = GameClientConnectionState.DisconnectedFromServer;

            Diagnostics.Log("Disconnected.");
        }

        private void InitiateRehostingProcedure()
        {
        }

        /// <summary>
        /// Drops anything not sent by the session's current game server. The receiver is subscribed
        /// only to ID 0x3004, which is the one ID handled here.
        /// </summary>
        private void ProcessMessage(Message message, NetworkIdentifier remoteIdentifier)
        {
            // Is Message from our Game Server?
            if (remoteIdentifier != this.Session.GameServerIdentifier)
            {
                return;
            }
            
            switch (message.ID)
            {
                // Server has left the game
                case 0x3004:
                    Diagnostics.LogWarning("[Rehost] Game server {0} disconnected (left); closing connection and rehosting...", remoteIdentifier);
                    this.NetworkingService.CloseConnection(remoteIdentifier, false);
                    
                    // Start Rehost Process.
                    InitiateRehostingProcedure();
                    break;
            }
        }

        /// <summary>
        /// Drains every queued message in one call rather than one per frame; the null check is
        /// evaluated again on each iteration.
        /// </summary>
        private void ProcessMessages()
        {
            // Try receive all messages in the stack.
            while (this.MessageReceiver != null && this.MessageReceiver.TryReceiveMessage(out Message message, out NetworkIdentifier remoteIdentifier))
            {
                this.ProcessMessage(message, remoteIdentifier);
            }
        }

        #region Events Handlers

        /// <summary>
        /// On every state Begin, reports the new state's full type name to the game server with
        /// reliable delivery; for example, entering the authentication state sends
        /// Cyrotor.Mercury.Game.GameClientState_Authentication. Nothing is sent before
        /// MessageSender exists or while the server identifier is zero. End and Abort send nothing,
        /// and any other action throws.
        /// </summary>
        private void FiniteStateMachine_StateChange(object sender, FiniteStateChangeEventArgs e)
        {
            switch (e.Action)
            {
                case FiniteStateChangeAction.Begin:
                    if (this.MessageSender != null && this.Session.GameServerIdentifier != NetworkIdentifier.Zero)
                    {
                        // Report state changes to game server.
                        var gameClientStateMessage = new GameClientStateMessage(e.State.GetType().FullName);
                        this.MessageSender.SendMessage(gameClientStateMessage, this.Session.GameServerIdentifier, SendMode.Reliable);
                    }
                    break;

                case FiniteStateChangeAction.End:
                case FiniteStateChangeAction.Abort:
                    // Do nothing.
                    break;

                default:
                    throw new ArgumentOutOfRangeException("e.Action", e.Action, null);
            }
        }

        /// <summary>
        /// Reacts only for an open multiplayer session, and only to failures of the game server
        /// connection while that connection is being made or held. Failures in failed or
        /// disconnected states are left to the connection code, and an unlisted connection state
        /// throws.
        /// </summary>
        private void INetworkingService_ConnectionFailed(object sender, ConnectionFailedEventArgs e)
        {
            // This might not be the current session.
            if (this.Session == null || this.Session.IsOpened == false || this.Session.SessionMode != SessionMode.Multiplayer)
            {
                return;
            }

            switch (this.GameClientConnectionState)
            {
                case GameClientConnectionState.AuthenticationToServerHasFailed:
                case GameClientConnectionState.ConnectionToServerHasFailed:
                case GameClientConnectionState.ConnectionToServerHasTimedOut:
                case GameClientConnectionState.DisconnectedFromServer:
                    // The connection error will be attributed with exceptions as they happen in connection establishment.
                    break;

                case GameClientConnectionState.AuthenticatedToServer:
                case GameClientConnectionState.AuthenticatingToServer:
                case GameClientConnectionState.ConnectedToServer:
                case GameClientConnectionState.ConnectingToServer:
                {
                    // Failures on connections to other peers are ignored here.
                    if (this.Session.GameServerIdentifier == e.NetworkIdentifier)
                    {
                        // Normally, a connection error with the game server means a network problem or the game server quits.
                        Diagnostics.LogWarning("Connection with game server (network identifier: {0}) was lost, with error: '{1}'; rehosting...", e.NetworkIdentifier.ToString(), e.ConnectionError);
                        this.InitiateRehostingProcedure();
                    }
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException(nameof(this.GameClientConnectionState), this.GameClientConnectionState, null);
            }
        }

        /// <summary>
        /// Reports every leaving member locally to the sandbox as a PlayerLeftInstruction. If the
        /// leaver is the game server, the client moves to GameClientState_DisconnectedFromServer
        /// with a connection-lost popup. When the session is still open with at least one member,
        /// it also passes a rehost parameter carrying the lobby's network identifier; otherwise it
        /// passes only the popup.
        /// </summary>
        private void Session_MemberChange(object sender, Cyrotor.Framework.Session.MemberChangeEventArgs e)
        {
            if (e.MemberChangeAction == MemberChangeAction.Leave)
            {
                // Sandbox.
                var playerLeftInstruction = new PlayerLeftInstruction(e.Member.NetworkIdentifier);
                var sandboxControlMessage = new SandboxControlMessage(playerLeftInstruction);
                this.MessageSender.SendLocalMessage(sandboxControlMessage);
                
                if (e.Member.NetworkIdentifier == Session.GameServerIdentifier)
                {
                    Diagnostics.Log("Game server {0} disconnected (left session); disconnecting...", e.Member.NetworkIdentifier.ToString());

                    var runtimeStatePopup = new RuntimeStatePopup
                    {
                        Title = "%AlphaConnectionToServerLostTitle",
                        Message = "%AlphaConnectionToServerLostDescription"
                    };

                    // This might not be the current session.
                    if (this.Session != null && this.Session.IsOpened && this.Session.MemberCount >= 1)
                    {
                        var runtimeStateRehostParameter = new RuntimeStateRehostParameter(this.Session.Lobby.NetworkIdentifier);
                        PostStateChange(typeof(GameClientState_DisconnectedFromServer), runtimeStateRehostParameter, runtimeStatePopup);
                    }
                    else
                    {
                        PostStateChange(typeof(GameClientState_DisconnectedFromServer), runtimeStatePopup);
                    }
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Passed to the receiver in DoStart; each ID added here needs a case in ProcessMessage's
        /// switch, or the message is received and dropped.
        /// </summary>
        private static readonly short[] SubscribedMessages =
        {
            0x3004
        };

        /// <summary>
        /// Starting as DisconnectedFromServer lets Disconnect return early when nothing was ever
        /// connected.
        /// </summary>
        private GameClientConnectionState gameClientConnectionState = GameClientConnectionState.DisconnectedFromServer;
    }
}
