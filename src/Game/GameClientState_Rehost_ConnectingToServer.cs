/*
 * A rehost variant of the connecting state: it reports to the base class that this connection
 * follows a rehost, and once connected it moves a multiplayer session on to rehost authentication.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using System;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state connects the game client to its server during rehosting.
    /// </summary>
    internal class GameClientState_Rehost_ConnectingToServer : GameClientState_ConnectingToServer
    {
        #region Constructor

        public GameClientState_Rehost_ConnectingToServer(GameClient gameClient) : base(gameClient)
        {
        }

        protected override bool ReconnectAfterRehost
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the mode from the client's session; any mode other than Multiplayer throws
        /// ArgumentOutOfRangeException, so only multiplayer sessions reach authentication.
        /// </summary>
        protected override void OnConnectionEstablished(SessionMode sessionMode)
        {
            switch (this.GameClient.Session.SessionMode)
            {
                case SessionMode.Multiplayer:
                    {
                        this.GameClient.PostStateChange(typeof(GameClientState_Rehost_Authentication));
                    }
                    break;

                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        #endregion Constructor
    }
}
