/*
 * Carries the connection state GameClient has just switched to. GameClientConnectionStateChange
 * passes it to handlers, and the value cannot be changed from outside after construction.
 */
using System;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Provides data for the <see cref="GameClient.GameClientConnectionStateChange"/> event.
    /// </summary>
    public class GameClientConnectionStateChangeEventArgs : EventArgs
    {
        #region Constructors

        public GameClientConnectionStateChangeEventArgs(GameClientConnectionState gameClientConnectionState)
        {
            GameClientConnectionState = gameClientConnectionState;
        }

        #endregion
        #region Public Properties

        public GameClientConnectionState GameClientConnectionState { get; private set; }

        #endregion
    }
}
