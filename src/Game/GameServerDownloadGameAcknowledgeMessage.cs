/*
 * Message with no fields of its own, sent to acknowledge a client's game download request.
 */
using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Game
{
  [MessageType(12290)]
  public class GameServerDownloadGameAcknowledgeMessage : Message
  {
  }
}
