// Stand-in for the framework's session chat: posted messages go through the hooks and come back locally.
using System;
using System.Collections.Generic;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Session.Chat
{
	public class Chat
	{
		private readonly List<IChatMessageHook> hooks = new List<IChatMessageHook>();

		public Chat(Session session)
		{
			this.Session = session;
		}

		public event Action<NetworkIdentifier, ChatMessageFlags, string> ChatMessageReceived;

		public Session Session { get; }

		public void RegisterHook(IChatMessageHook hook)
		{
			if (hook != null)
			{
				this.hooks.Add(hook);
			}
		}

		public void UnregisterHook(IChatMessageHook hook)
		{
			this.hooks.Remove(hook);
		}

		public void PostMessage(string message, ChatMessageFlags flags = ChatMessageFlags.None)
		{
			foreach (IChatMessageHook hook in this.hooks)
			{
				if (hook.PrePostMessageHook(flags, ref message) != ChatMessageHookResult.Approve)
				{
					return;
				}
			}
			foreach (IChatMessageHook hook in this.hooks)
			{
				if (hook.PreReceiveMessageHook(flags, ref message) != ChatMessageHookResult.Approve)
				{
					return;
				}
			}
			NetworkIdentifier sender = this.Session?.LocalMember?.NetworkIdentifier ?? NetworkIdentifier.Zero;
			this.ChatMessageReceived?.Invoke(sender, flags, message);
		}
	}

	[Flags]
	public enum ChatMessageFlags
	{
		None = 0,
		Private = 1,
		Recipient = 2,
		Announcement = 4,
		CommandResult = 8,
		LogMessage = 16,
		FromGame = 32,
		Bold = 64,
		Red = 128
	}

	public enum ChatMessageHookResult
	{
		Approve,
		Reject,
		Discard
	}

	public interface IChatMessageHook
	{
		ChatMessageHookResult PrePostMessageHook(ChatMessageFlags chatMessageFlags, ref string message);

		ChatMessageHookResult PreReceiveMessageHook(ChatMessageFlags chatMessageFlags, ref string message);
	}

	public class ChatMessageReceivedEventArgs : EventArgs
	{
		public ChatMessageReceivedEventArgs(NetworkIdentifier networkIdentifier, string message, ChatMessageFlags flags)
		{
			this.NetworkIdentifier = networkIdentifier;
			this.Message = message;
			this.Flags = flags;
		}

		public NetworkIdentifier NetworkIdentifier { get; }

		public string Message { get; }

		public ChatMessageFlags Flags { get; }
	}
}
