using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Represents a set of state information about one game client in relation to the current game server.
    /// </summary>
    internal class GameClientConnection
    {
        #region Constructor

        /// <summary>
        /// Tracks one client's progress as seen by the game server, keyed by its network
        /// identifier, which never changes after construction.
        /// </summary>
        public GameClientConnection(NetworkIdentifier networkIdentifier)
        {
            this.NetworkIdentifier = networkIdentifier;
        }

        #endregion

        #region Public Properties

        public ClientFlags Flags { get; set; }

        /// <summary>
        /// Holds the state type that the client last reported.
        /// </summary>
        public Type GameClientState { get; set; }

        public NetworkIdentifier NetworkIdentifier { get; private set; }

        #endregion

        /// <summary>
        /// Each flag is a separate bit so several can be set at once, e.g. Connected |
        /// Authenticated = 3.
        /// </summary>
        [Flags]
        public enum ClientFlags
        {
            None = 0,
            Connected = 1 << 0,
            Authenticated = 1 << 1,
            DownloadGameRequested = 1 << 2,
            DownloadGameAcknowledged = 1 << 3,
            DownloadGameResponded = 1 << 4
        }
    }
}
