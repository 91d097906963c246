using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state initiates the rehosting process via sandbox instruction <see cref="RehostInstruction"/>.
    /// </summary>
    internal class GameClientState_Rehost_Initiate : GameClientState
    {
        #region Constructor

        public GameClientState_Rehost_Initiate(GameClient gameClient) : base(gameClient)
        {
        }

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);
        }

        public override void End(bool abort)
        {
            base.End(abort);
        }
        /// <summary>
        /// Asks the sandbox to pick the new host, then either starts a local server or moves lobby
        /// ownership, and finally reconnects.
        /// </summary>
        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun(parameters);

            // Get a message sender from networking service.
            INetworkingService networkingService = Services.GetService<INetworkingService>();
            if (networkingService == null)
            {
                throw new MissingServiceException(typeof(INetworkingService));
            }
            IMessageSender messageSender = networkingService.CreateMessageSender();

            // Notifying the sandbox of the initiation of rehosting process
            RehostInstruction rehostInstruction = new RehostInstruction();
            LocalMessage rehostMessage = new SandboxControlMessage(rehostInstruction);

            Diagnostics.Log("[Rehost] Sandbox rehosting procedure initiated...");
            messageSender.SendLocalMessage(rehostMessage);

            // Wait for the sandbox operation to complete
            yield return rehostInstruction.AsyncOperation.DoWaitForCompletion();

            // Retrieve the newhost
            NetworkIdentifier newHostIdentifier = rehostInstruction.AsyncOperation.NewHostNetworkIdentifier;

            Diagnostics.Log("[Rehost] Sandbox rehosting procedure complete, with new host: {0}.", newHostIdentifier.ToString());

            // Verify newhost has been set correctly.
            if (newHostIdentifier == NetworkIdentifier.Zero)
            {
                Diagnostics.LogError("[Rehost] Sandbox rehosting procedure has failed, disconnecting...");
                this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), new ExceptionPopup("%GameClientError.ConnectionToServerClosed"));
                yield break;
            }

            // Update the game server identifier on both host and client
            this.GameClient.Session.GameServerIdentifier = newHostIdentifier;

            // Only the client whose own identifier matches starts a server; every other client
            // just reconnects to it.
            if (newHostIdentifier == this.GameClient.Session.LocalMember.NetworkIdentifier)
            {
                // This client has become the new host.
                yield return this.GameClient.Session.DoStartNewGameServerForRehost();
            }
            // Only update the lobby owner if not in solo game and lobby exists.
            else if (this.GameClient.Session.Lobby != null)
            {
                // If this client owns the lobby, hand the ownership over to the new host
                if (this.GameClient.Session.Lobby.LobbyOwner.NetworkIdentifier == this.GameClient.Session.Lobby.LobbyMember.NetworkIdentifier)
                {
                    this.GameClient.Session.Lobby.SetLobbyOwner(newHostIdentifier);
                }
            }

            // Reset the rehosting status.
            this.GameClient.Session.Metadata.SetMetadata("Rehosting", false);

            // Reconnect game client to server
            this.GameClient.Session.GameClient.PostStateChange(typeof(GameClientState_Rehost_ConnectingToServer));
        }

        #endregion Methods
    }
}
