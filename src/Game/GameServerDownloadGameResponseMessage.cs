/*
 * Carries a save to a client: its content version, its serialization format, the save data as byte
 * arrays and a hot-join flag. Pack writes the version and format as one byte each, then the arrays
 * the version calls for, then the flag. Unpack reads in exactly the same order, so the two switch
 * statements must change together. Each array is written with Lz4 compression.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.IO;
using Cyrotor.Serialization;

namespace Cyrotor.Mercury.Game
{
  [MessageType(12291)]
  public class GameServerDownloadGameResponseMessage : Message
  {
    public GameServerDownloadGameResponseMessage(GameSaveContainerContentVersion gameSaveContainerContentVersion, SerializationFormat serializationFormat, byte[] descriptorBytes, byte[] sandboxBytes, byte[] aiBytes, bool hotJoinStatus)
    {
      this.GameSaveContainerContentVersion = gameSaveContainerContentVersion;
      this.SerializationFormat = serializationFormat;
      this.DescriptorBytes = descriptorBytes;
      this.SandboxBytes = sandboxBytes;
      this.AIBytes = aiBytes;
      this.HotJoinStatus = hotJoinStatus;
    }

    public byte[] AIBytes { get; private set; }

    public byte[] DescriptorBytes { get; private set; }

    public GameSaveContainerContentVersion GameSaveContainerContentVersion { get; private set; }

    public bool HotJoinStatus { get; private set; }

    public byte[] SandboxBytes { get; private set; }

    public SerializationFormat SerializationFormat { get; private set; }

    protected override void Pack(BinaryMemoryStream writer)
    {
      base.Pack(writer);
      // Both enums are written as a single byte, so their values must fit in one byte.
      writer.Write((byte)this.GameSaveContainerContentVersion);
      writer.Write((byte)this.SerializationFormat);

      switch (this.GameSaveContainerContentVersion)
      {
        // V0 carries only the descriptor. On the receiving side SandboxBytes and AIBytes stay
        // null.
        case GameSaveContainerContentVersion.V0:
          writer.Write(this.DescriptorBytes, CompressionMode.Lz4);
          break;

        case GameSaveContainerContentVersion.V1:
          writer.Write(this.DescriptorBytes, CompressionMode.Lz4);
          writer.Write(this.SandboxBytes, CompressionMode.Lz4);
          writer.Write(this.AIBytes, CompressionMode.Lz4);
          break;

        // An unknown version throws on both the packing and the unpacking side.
        default:
          throw new System.NotImplementedException(string.Format("GameSaveContainerContentVersion '{0}' not handled.", this.GameSaveContainerContentVersion));
      }

      // The flag comes last, after the arrays, so a reader must consume every array before it can
      // read the flag.
      writer.Write(this.HotJoinStatus);
    }

    protected override void Unpack(BinaryMemoryStream reader)
    {
      base.Unpack(reader);
      this.GameSaveContainerContentVersion = (GameSaveContainerContentVersion)reader.ReadByte();
      this.SerializationFormat = (SerializationFormat)reader.ReadByte();

      switch (this.GameSaveContainerContentVersion)
      {
        case GameSaveContainerContentVersion.V0:
          this.DescriptorBytes = reader.ReadBytes();
          break;

        case GameSaveContainerContentVersion.V1:
          this.DescriptorBytes = reader.ReadBytes();
          this.SandboxBytes = reader.ReadBytes();
          this.AIBytes = reader.ReadBytes();
          break;

        default:
          throw new System.NotImplementedException(string.Format("GameSaveContainerContentVersion '{0}' not handled.", this.GameSaveContainerContentVersion));
      }

      this.HotJoinStatus = reader.ReadBoolean();
    }
  }
}
