// Stand-in for the framework's networking service.
using System;

namespace Cyrotor.Framework.Networking
{
	public enum SendMode
	{
		Unreliable,
		Reliable
	}

	public interface IMessageController
	{
	}

	public interface IMessageSender : IMessageController
	{
		void SendMessage(Message message, NetworkIdentifier recipient, SendMode sendMode = SendMode.Reliable);

		void SendMessage(Message message, NetworkIdentifier[] recipients, int recipientCount, SendMode sendMode = SendMode.Reliable);

		void SendLocalMessage(Message message);
	}

	public interface IMessageReceiver : IMessageController
	{
		void SubscribeToMessages(short[] messageTypes);

		bool TryReceiveMessage(out Message message, out NetworkIdentifier sender);

		bool TryReceiveMessage(out Message message);
	}

	public interface INetworkingService : IService
	{
		event EventHandler<ConnectionFailedEventArgs> ConnectionFailed;

		IMessageSender CreateMessageSender();

		IMessageReceiver CreateMessageReceiver();

		void ReleaseMessageController(IMessageController controller);

		void CloseConnection(NetworkIdentifier networkIdentifier, bool forceNetworkTick);
	}
}
