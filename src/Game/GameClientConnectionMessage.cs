using Cyrotor.Framework.Networking;
using Cyrotor.IO;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Simple in-game message used by a client to establish a connection with the game server.
    /// <para>Sent by: game client.</para>
    /// <para>Received by: game server.</para>
    /// </summary>
    [MessageType((short)0x2001)]
    public class GameClientConnectionMessage : Message
    {
        #region Constructors

        /// <summary>
        /// The flag tells the server whether this connection follows a rehost. The default false is
        /// an ordinary first connection.
        /// </summary>
        public GameClientConnectionMessage(bool reconnectAfterRehost = false)
        {
            ReconnectAfterRehost = reconnectAfterRehost;
        }

        #endregion
        #region Public Properties

        public bool ReconnectAfterRehost { get; private set; }

        #endregion

        protected override void Pack(BinaryMemoryStream writer)
        {
            base.Pack(writer);
            
            // Pack and Unpack must write and read fields in the same order after the base fields.
            writer.Write(ReconnectAfterRehost);
        }

        protected override void Unpack(BinaryMemoryStream reader)
        {
            base.Unpack(reader);
            
            ReconnectAfterRehost = reader.ReadBoolean();
        }
    }
}
