// Stand-in for the framework's session events.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Session
{
	public enum SessionChangeAction
	{
		None,
		Creation,
		Created,
		Open,
		Opened,
		Opening,
		Hosting,
		Join,
		Joined,
		Loaded,
		Postloaded,
		Selected,
		Started,
		Stopping,
		Stopped,
		Changed,
		MultiplayerModeChanged,
		Leave,
		Left,
		LeftOrClosed,
		Close,
		Closing,
		Closed,
		Destroy,
		Destroyed,
		Deleted,
		Finished,
		ShuttingDown,
		ShutteddDown,
		StartupFailed,
		RemotePlayerLeft,
		ReplayCreated,
		ReplayFinished,
		StateMachine_StateBegin,
		StateMachine_StateEnd,
		Transform,
		InGame_2_RequestExit,
		Joining_2_InGameWaiting,
		Leaving_2_Disconnected
	}

	public enum MemberChangeAction
	{
		None,
		Add,
		Added,
		Remove,
		Removed,
		Leave
	}

	public enum MetadataPolicy
	{
		None,
		Broadcast,
		LobbyRule,
		Persistent
	}

	public class SessionChangeEventArgs : EventArgs
	{
		public SessionChangeEventArgs(SessionChangeAction action, Session session)
		{
			this.Action = action;
			this.Session = session;
		}

		public SessionChangeAction Action { get; }

		public SessionChangeAction SessionChangeAction
		{
			get
			{
				return this.Action;
			}
		}

		public Session Session { get; }
	}

	public class MetadataChangeEventArgs : EventArgs
	{
		public MetadataChangeEventArgs(string key, string value, NetworkIdentifier networkIdentifier)
		{
			this.Key = key;
			this.Value = value;
			this.NetworkIdentifier = networkIdentifier;
		}

		public string Key { get; }

		public string Value { get; }

		public NetworkIdentifier NetworkIdentifier { get; }
	}

	public class MemberChangeEventArgs : EventArgs
	{
		public MemberChangeEventArgs(MemberChangeAction action, Member member)
		{
			this.Action = action;
			this.Member = member;
		}

		public MemberChangeAction Action { get; }

		public MemberChangeAction MemberChangeAction
		{
			get
			{
				return this.Action;
			}
		}

		public Member Member { get; }

		public NetworkIdentifier NetworkIdentifier
		{
			get
			{
				return this.Member != null ? this.Member.NetworkIdentifier : NetworkIdentifier.Zero;
			}
		}
	}

	public class HostChangeEventArgs : EventArgs
	{
		public HostChangeEventArgs(NetworkIdentifier previousHost, NetworkIdentifier newHost)
		{
			this.PreviousHost = previousHost;
			this.NetworkIdentifier = newHost;
		}

		public NetworkIdentifier PreviousHost { get; }

		public bool IsHosting { get; set; }

		public NetworkIdentifier NetworkIdentifier { get; }
	}

	public class MemberKickRequestEventArgs : EventArgs
	{
		public MemberKickRequestEventArgs(NetworkIdentifier networkIdentifier, int reason = 0)
		{
			this.NetworkIdentifier = networkIdentifier;
			this.Reason = reason;
		}

		public int Reason { get; }

		public NetworkIdentifier NetworkIdentifier { get; }
	}
}
