using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Simple in-game message used by a client to download the game from a game server.
    /// <para>Sent by: game client.</para>
    /// <para>Received by: game server.</para>
    /// </summary>
    [MessageType((short)0x2002)]
    public class GameClientDownloadGameMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Carries no payload. The message type alone asks the server for the game.
        /// </summary>
        public GameClientDownloadGameMessage()
        {
        }

        #endregion
    }
}
