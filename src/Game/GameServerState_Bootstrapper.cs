/*
 * First server state on a fresh host. In solo mode it waits half a second; in network mode it runs
 * the networking server startup step. It then stores the local member's identifier as
 * "GameServerIdentifier" in session metadata and moves to StartGame.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Themes;

namespace Cyrotor.Mercury.Game
{
  internal class GameServerState_Bootstrapper : GameServerState
  {
    public GameServerState_Bootstrapper(GameServer gameServer)
      : base(gameServer)
    { }

    protected override IEnumerator DoRun(params object[] parameters)
    {
      yield return base.DoRun();
      var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();

      // Session modes other than these two match neither case and go straight on with no wait.
      switch (sessionService.Session.SessionMode)
      {
        case SessionMode.Solo:
          yield return Coroutine.DoWaitForSeconds(0.5f);
          break;
        case SessionMode.Network:
          yield return this.DoStartNewNetworkingServer();
          break;
      }

      this.GameServer.Session.Metadata.SetMetadata<string>("GameServerIdentifier", this.GameServer.Session.LocalMember.NetworkIdentifier.ToString());
      this.GameServer.PostStateChange(typeof(GameServerState_StartGame));
    }

    /// <summary>
    /// Yields nothing, so network mode moves on in the same step.
    /// </summary>
    private IEnumerator DoStartNewNetworkingServer(params object[] parameters)
    {
      yield break;
    }
  }
}
