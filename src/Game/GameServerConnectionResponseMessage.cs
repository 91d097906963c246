/*
 * Server reply to a client's connection message, carrying whether the client is a session member.
 * Its single boolean is packed after the base fields and unpacked in the same order.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.IO;

namespace Cyrotor.Mercury.Game
{
  [MessageType(12289)]
  public class GameServerConnectionResponseMessage : Message
  {
    public GameServerConnectionResponseMessage(bool success)
    {
      this.Success = success;
    }

    public bool Success { get; private set; }

    protected override void Pack(BinaryMemoryStream writer)
    {
      base.Pack(writer);
      writer.Write(this.Success);
    }

    protected override void Unpack(BinaryMemoryStream reader)
    {
      base.Unpack(reader);
      this.Success = reader.ReadBoolean();
    }
  }
}
