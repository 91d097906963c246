// Stand-in for the framework's network message base.
using System;
using Cyrotor.IO;

namespace Cyrotor.Framework.Networking
{
	public abstract class Message
	{
		public short MessageType
		{
			get
			{
				var attribute = (MessageTypeAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(MessageTypeAttribute));
				return attribute != null ? attribute.MessageType : (short)0;
			}
		}

		public short ID
		{
			get
			{
				return this.MessageType;
			}
		}

		public NetworkIdentifier Sender { get; set; }

		public void Serialize(BinaryMemoryStream writer)
		{
			this.Pack(writer);
		}

		public void Deserialize(BinaryMemoryStream reader)
		{
			this.Unpack(reader);
		}

		protected virtual void Pack(BinaryMemoryStream writer)
		{
		}

		protected virtual void Unpack(BinaryMemoryStream reader)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class MessageTypeAttribute : Attribute
	{
		public MessageTypeAttribute(short messageType)
		{
			this.MessageType = messageType;
		}

		public short MessageType { get; }
	}

	public class ConnectionFailedEventArgs : EventArgs
	{
		public ConnectionFailedEventArgs(NetworkIdentifier networkIdentifier, string reason)
		{
			this.NetworkIdentifier = networkIdentifier;
			this.Reason = reason;
		}

		public NetworkIdentifier NetworkIdentifier { get; }

		public string Reason { get; }

		public string ConnectionError
		{
			get
			{
				return this.Reason;
			}
		}
	}
}
