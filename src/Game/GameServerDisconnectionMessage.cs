/*
 * Notice sent to connected clients when the server shuts down. Its body is a fixed 32-bit value
 * written after the base fields, which unpacking reads and discards.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.IO;

namespace Cyrotor.Mercury.Game
{
  [MessageType(12292)]
  public class GameServerDisconnectionMessage : Message
  {
    protected override void Pack(BinaryMemoryStream writer)
    {
      base.Pack(writer);
      writer.Write(3503345872u);
    }

    protected override void Unpack(BinaryMemoryStream reader)
    {
      base.Unpack(reader);
      reader.ReadInt32();
    }
  }
}
