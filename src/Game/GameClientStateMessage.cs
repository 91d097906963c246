using Cyrotor.Framework.Networking;
using Cyrotor.IO;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// Simple in-game message used by a client to report a game client state change to the game server.
    /// <para>Sent by: game client.</para>
    /// <para>Received by: game server.</para>
    /// </summary>
    [MessageType((short)0x2003)]
    public class GameClientStateMessage : Message
    {
        #region Constructors

        /// <summary>
        /// The name is written as a string, so it travels with whatever the caller passes,
        /// including the full type name used by GameClient.
        /// </summary>
        public GameClientStateMessage(string gameClientStateFullName)
        {
            GameClientStateFullName = gameClientStateFullName;
        }

        #endregion
        #region Public Properties

        public string GameClientStateFullName { get; private set; }

        #endregion

        protected override void Pack(BinaryMemoryStream writer)
        {
            // Base.
            base.Pack(writer);

            // Write properties.
            writer.Write(GameClientStateFullName);
        }

        protected override void Unpack(BinaryMemoryStream reader)
        {
            // Base.
            base.Unpack(reader);

            // Read properties.
            GameClientStateFullName = reader.ReadString();
        }
    }
}
