// Stand-in for the framework's networking manager: local messages are delivered in process, remote peers are unavailable.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Networking
{
	public class NetworkingManager : Manager, INetworkingService
	{
		private readonly List<MessageReceiver> receivers = new List<MessageReceiver>();

		public event EventHandler<ConnectionFailedEventArgs> ConnectionFailed;

		public NetworkIdentifier LocalIdentifier { get; } = new NetworkIdentifier(1UL);

		public IMessageSender CreateMessageSender()
		{
			return new MessageSender(this);
		}

		public IMessageReceiver CreateMessageReceiver()
		{
			var receiver = new MessageReceiver();
			this.receivers.Add(receiver);
			return receiver;
		}

		public void ReleaseMessageController(IMessageController controller)
		{
			if (controller is MessageReceiver receiver)
			{
				this.receivers.Remove(receiver);
			}
		}

		public void CloseConnection(NetworkIdentifier networkIdentifier, bool forceNetworkTick)
		{
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<INetworkingService>(this);
			yield return base.DoBindServices();
		}

		private void Deliver(Message message, NetworkIdentifier sender)
		{
			foreach (MessageReceiver receiver in this.receivers.ToArray())
			{
				receiver.Enqueue(message, sender);
			}
		}

		private void Fail(NetworkIdentifier recipient)
		{
			this.ConnectionFailed?.Invoke(this, new ConnectionFailedEventArgs(recipient, "The network is unavailable."));
		}

		private sealed class MessageSender : IMessageSender
		{
			private readonly NetworkingManager manager;

			public MessageSender(NetworkingManager manager)
			{
				this.manager = manager;
			}

			public void SendMessage(Message message, NetworkIdentifier recipient, SendMode sendMode = SendMode.Reliable)
			{
				if (recipient == this.manager.LocalIdentifier)
				{
					this.manager.Deliver(message, this.manager.LocalIdentifier);
				}
				else
				{
					this.manager.Fail(recipient);
				}
			}

			public void SendMessage(Message message, NetworkIdentifier[] recipients, int recipientCount, SendMode sendMode = SendMode.Reliable)
			{
				if (recipients == null)
				{
					return;
				}
				int count = recipientCount < 0 ? recipients.Length : Math.Min(recipientCount, recipients.Length);
				for (int index = 0; index < count; index++)
				{
					this.SendMessage(message, recipients[index], sendMode);
				}
			}

			public void SendLocalMessage(Message message)
			{
				this.manager.Deliver(message, this.manager.LocalIdentifier);
			}
		}

		private sealed class MessageReceiver : IMessageReceiver
		{
			private readonly Queue<KeyValuePair<Message, NetworkIdentifier>> queue = new Queue<KeyValuePair<Message, NetworkIdentifier>>();

			private HashSet<short> messageTypes;

			public void SubscribeToMessages(short[] messageTypes)
			{
				this.messageTypes = messageTypes != null ? new HashSet<short>(messageTypes) : null;
			}

			public bool TryReceiveMessage(out Message message, out NetworkIdentifier sender)
			{
				if (this.queue.Count > 0)
				{
					KeyValuePair<Message, NetworkIdentifier> pair = this.queue.Dequeue();
					message = pair.Key;
					sender = pair.Value;
					return true;
				}
				message = null;
				sender = NetworkIdentifier.Zero;
				return false;
			}

			public bool TryReceiveMessage(out Message message)
			{
				return this.TryReceiveMessage(out message, out NetworkIdentifier sender);
			}

			public void Enqueue(Message message, NetworkIdentifier sender)
			{
				if (message != null && (this.messageTypes == null || this.messageTypes.Contains(message.MessageType)))
				{
					this.queue.Enqueue(new KeyValuePair<Message, NetworkIdentifier>(message, sender));
				}
			}
		}
	}
}
