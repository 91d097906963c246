/*
 * Server state for a game in progress, and the initial state when the server is rehosted. When it
 * begins, a temporary message sender sends two local sandbox control messages: one makes the local
 * sandbox the primary server, the other gives it the session's game server identifier. The state
 * then sets session metadata marking the game as playing, not loading, with status Playing. The
 * "PlayingGame" flag is what makes GameServer try a hot join when answering download requests.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Themes;

namespace Cyrotor.Mercury.Game
{
  internal class GameServerState_PlayingGame : GameServerState, IGameServerState_ReadyForGameDownloadResponse
  {
    public GameServerState_PlayingGame(GameServer gameServer)
      : base(gameServer)
    { }

      public override void Begin(params object[] parameters)
      {
          base.Begin(parameters);

          this.SetupSandbox();

          this.GameServer.Session.Metadata.SetMetadata("PlayingGame", true);
          this.GameServer.Session.Metadata.SetMetadata("LoadingGame", false);
          this.GameServer.Session.Metadata.SetMetadata("gs", (int)GameStatus.Playing);
      }

      private void SetupSandbox()
      {
          var networkingService = Cyrotor.Framework.Services.GetService<INetworkingService>();
          if (networkingService == null)
              throw new MissingServiceException(typeof(INetworkingService));

          // The sender exists only for these two local messages and is released right after them.
          var controller = networkingService.CreateMessageSender();

          var message0 = new SandboxControlMessage(new SetRoleInstruction(SandboxRole.PrimaryServer));

          controller.SendLocalMessage(message0);

          var message1 = new SandboxControlMessage(new SetGameServerIdentifierInstruction(this.GameServer.Session.GameServerIdentifier));

          controller.SendLocalMessage(message1);
          networkingService.ReleaseMessageController(controller);
      }
  }
  }
