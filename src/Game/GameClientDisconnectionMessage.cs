using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Simple in-game message used by a client to request disconnecting from a game server.
    /// <para>Sent by: game client.</para>
    /// <para>Received by: game server.</para>
    /// </summary>
    [MessageType((short)0x2004)]
    public class GameClientDisconnectionMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Carries no payload. The message type alone tells the server to drop this client.
        /// </summary>
        public GameClientDisconnectionMessage()
        {
        }

        #endregion
    }
}
