/*
 * Prepares the local sandbox when playing begins, and flags local play in session metadata while
 * this state is active. Begin merges any option flags among its parameters. Unless the rehost
 * option is set, it sends the sandbox its role, then the game server identifier, then a
 * player-joined instruction when the local member holds a slot. End clears the flag before the
 * base end runs.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state is entered when the playing session has just started.
    /// Used to setup the sandbox with the necessary information to fully start the game.
    /// </summary>
    internal class GameClientState_PlayingGame : GameClientState
    {
        #region Constructor

        public GameClientState_PlayingGame(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion Constructor

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);

            // Parameters of other types are ignored; for example {Rehost, "x"} yields Rehost, and
            // a null or empty array leaves None.
            GameClientStateOptions stateOptions = GameClientStateOptions.None;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    object parameter = parameters[i];
                    if (parameter is GameClientStateOptions)
                    {
                        GameClientStateOptions currentOption = (GameClientStateOptions)parameter;
                        stateOptions |= currentOption;
                    }
                }
            }

            GameClientStateOptions optionsThatRequireSandboxSetup = GameClientStateOptions.Rehost;
            // With Rehost set the masked value is nonzero and setup is skipped; with None it is
            // zero and setup runs.
            if ((stateOptions & optionsThatRequireSandboxSetup) == 0)
            {
                this.SetupSandbox();
            }

            this.GameClient.Session.Metadata.SetMetadata("PlayingGameLocally", true);
        }

        public override void End(bool abort)
        {
            this.GameClient.Session.Metadata.SetMetadata("PlayingGameLocally", false);
            base.End(abort);
        }

        /// <summary>
        /// Uses one sender, created here, for all the messages and hands it back to the networking
        /// service at the end.
        /// </summary>
        private void SetupSandbox()
        {
            INetworkingService networkingService = Services.GetService<INetworkingService>();
            if (networkingService == null)
            {
                throw new MissingServiceException(typeof(INetworkingService));
            }

            IMessageSender declarationSender = networkingService.CreateMessageSender();

            // Send SetRole instruction to sandbox
            Session.Session gameSession = this.GameClient.Session;
            // The role is Host when this session is hosting and Client otherwise.
            LocalMessage message = new SandboxControlMessage(new SetRoleInstruction(gameSession.IsHosting == true ? SandboxRole.Host : SandboxRole.Client));
            declarationSender.SendLocalMessage(message);

            // Send SetGameServerIdentifier instruction to sandbox
            message = new SandboxControlMessage(new SetGameServerIdentifierInstruction(this.GameClient.Session.GameServerIdentifier));
            declarationSender.SendLocalMessage(message);

            // Send PlayerJoined instruction to sandbox
            if (gameSession.Slots.TryGetSlot(gameSession.LocalMember, out Session.SessionSlot slot) == true)
            {
                // Set by the download state from the server's response.
                bool hotJoin = gameSession.Metadata.GetMetadata<bool>("HotJoin");

                // Make sure player is added to the player repository
                LocalMessage playerJoinedMessage = new SandboxControlMessage(new PlayerJoinedInstruction(slot.Index, slot.AssignedUser.NetworkIdentifier,
                slot.AssignedUser.UserCredentials, slot.UserName, true, hotJoin));
                declarationSender.SendLocalMessage(playerJoinedMessage);
            }

            networkingService.ReleaseMessageController(declarationSender);
        }
    }
}
