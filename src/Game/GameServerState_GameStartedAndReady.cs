/*
 * Server state entered once the game has started. It accepts download responses, so clients can
 * fetch the save while it runs. Solo mode moves straight on to WaitingForPlayers. Network mode
 * needs a save descriptor to serve downloads; if none exists, it saves the game to the initial
 * storage container, records the descriptor read back from that save, and only then moves on.
 */
using System;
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
using UnityEngine;

namespace Cyrotor.Mercury.Game
{
  internal class GameServerState_GameStartedAndReady : GameServerState, IGameServerState_ReadyForGameDownloadResponse
  {
    public GameServerState_GameStartedAndReady(GameServer gameServer)
      : base(gameServer)
    { }

    protected override IEnumerator DoRun(params object[] parameters)
    {
      yield return base.DoRun();

      switch (this.GameServer.Session.SessionMode)
      {
        case SessionMode.Solo:
          this.GameServer.PostStateChange(typeof(GameServerState_WaitingForPlayers));
          break;

        case SessionMode.Network:
          var gameSerializationService = Cyrotor.Framework.Services.GetService<IGameSerializationService>();

          if (gameSerializationService.GameSaveDescriptor != null)
          {
            this.GameServer.PostStateChange(typeof(GameServerState_WaitingForPlayers));
          }
          else
          {
            var gameContainerService = Cyrotor.Framework.Services.GetService<IGameContainerService>();
            var storageId = gameContainerService.GetInitialStorageContainerInfo();
            var saveDone = false;
            // The state change is posted only when the save completes. If the save throws, the
            // exception is logged and saveDone is set so the loop below stops waiting.
            gameSerializationService.SaveGame(storageId, GameSaveOptions.None)
              .UponException((e) =>
                {
                  Diagnostics.LogException(e);
                  saveDone = true;
                })
              .UponCompletion(() =>
                {
                  // This descriptor is what GameServer falls back to when it answers download
                  // requests outside a hot join.
                  gameSerializationService.GameSaveDescriptor = gameSerializationService.RetrieveGameSaveDescriptorFromSave(storageId);
                  this.GameServer.PostStateChange(typeof(GameServerState_WaitingForPlayers));
                  saveDone = true;
                });

            // Keeps the coroutine alive until the save callbacks run. On each pass it raises the
            // sandbox manager's tickets from this thread, then yields a frame. On the exception
            // path the loop ends without any state change being posted.
            while (!saveDone)
            {
              Sandbox.SandboxManager.RaiseTicketsFromCallingThread();
              yield return null;
            }
          }
          break;

        default:
          // The thrown exception reaches the base class's coroutine exception handler.
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
