/*
 * Server state that waits until every human slot in the session has a connected client and the
 * clients are synchronized, then posts the change to the playing state.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Session;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Game {
   internal class GameServerState_WaitingForPlayers : GameServerState, IGameServerState_ReadyForGameDownloadResponse {
      public GameServerState_WaitingForPlayers(GameServer gameServer) : base(gameServer) { }

      public override void Run() {
         base.Run();
         // Example: three human slots and two connected clients give 2 < 3, so Run returns without
         // changing state.
         int expectedHumanCount = 0;
         foreach (SessionSlot slot in this.GameServer.Session.Slots) {
            if (slot.IsHuman) {
               expectedHumanCount++;
            }
         }

         int connectionCount = 0;
         foreach (KeyValuePair<NetworkIdentifier, GameClientConnection> connection in this.GameServer.ClientConnections) {
            // A connection counts when its Connected flag bit is set, whatever other flags it
            // carries.
            if ((connection.Value.Flags & GameClientConnection.ClientFlags.Connected) == GameClientConnection.ClientFlags.Connected) {
               connectionCount++;
            }
         }

         if (connectionCount < expectedHumanCount) {
            return;
         }

         // Even with enough connections, the state does not advance until the client states check
         // as synchronized with GameClientState_WaitingForPlayers.
         if (!this.VerifyGameClientStateSynchronization<GameClientState_WaitingForPlayers>()) {
            return;
         }

         this.GameServer.PostStateChange(typeof(GameServerState_PlayingGame));
      }
   }
}
