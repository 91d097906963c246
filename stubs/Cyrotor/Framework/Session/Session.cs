// Stand-in for the framework's session: members, metadata, chat and a state machine; the session's own messages go to its members (here, this machine), apart from the chat; no lobby beyond this machine can be reached. It reports its opening, closing, mode change and state machine's states.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Session
{
	public class Session
	{
		private readonly List<Member> members = new List<Member>();

		public Session()
		{
			this.FiniteStateMachine = new FiniteStateMachine();
			this.Metadata = new MetadataCollection();
			this.Chat = new Chat.Chat(this);
			this.Metadata.MetadataChange += this.Metadata_MetadataChange;
			this.FiniteStateMachine.StateChange += this.FiniteStateMachine_StateChange;
			this.LocalMember = new Member(new NetworkIdentifier(1UL), new UserCredentials(Environment.UserName));
			this.members.Add(this.LocalMember);
		}

		public event EventHandler<SessionChangeEventArgs> SessionChange;

		public event EventHandler<MetadataChangeEventArgs> MetadataChange;

		public event EventHandler<MemberChangeEventArgs> MemberChange;

		public event EventHandler<HostChangeEventArgs> HostChange;

		public event EventHandler<MemberKickRequestEventArgs> MemberKickRequest;

		public event EventHandler<Chat.ChatMessageReceivedEventArgs> ChatMessageReceived;

		public FiniteStateMachine FiniteStateMachine { get; }

		public MetadataCollection Metadata { get; }

		public Chat.Chat Chat { get; }

		public SessionMode SessionMode { get; protected set; }

		public Lobby Lobby { get; protected set; }

		public Member LocalMember { get; }

		public NetworkIdentifier HostIdentifier { get; protected set; }

		public bool IsHosting { get; protected set; } = true;

		public bool IsOpened { get; private set; }

		public bool IsOpening { get; private set; }

		public string LastMessage { get; private set; }

		public IEnumerable<Member> Members
		{
			get
			{
				return this.members;
			}
		}

		public int MemberCount
		{
			get
			{
				return this.members.Count;
			}
		}

		public void Open(EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			SessionMode previousMode = this.SessionMode;
			this.SessionMode = SessionMode.SinglePlayer;
			this.Lobby = null;
			this.OnOpened(previousMode);
		}

		public void Open(LobbyType lobbyType, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			SessionMode previousMode = this.SessionMode;
			this.SessionMode = SessionMode.Multiplayer;
			this.Lobby = new Lobby
			{
				NetworkIdentifier = new NetworkIdentifier((ulong)Environment.ProcessId << 16),
				LobbyType = lobbyType,
				LobbyOwner = this.LocalMember,
				LobbyMember = this.LocalMember,
			};
			this.OnOpened(previousMode);
		}

		public void Open(string address, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			this.OnOpenFailed("No game server answers at '" + address + "'.", exceptionHandler);
		}

		public void Open(NetworkIdentifier lobbyIdentifier, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			this.OnOpenFailed("Lobby '" + lobbyIdentifier + "' cannot be reached from this machine.", exceptionHandler);
		}

		public void Reopen(EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			this.Open(exceptionHandler);
		}

		public void Reopen(LobbyType lobbyType, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			this.Open(lobbyType, exceptionHandler);
		}

		public void Close()
		{
			if (this.IsOpened)
			{
				this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Close, this));
				this.IsOpened = false;
				this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Closed, this));
			}
		}

		public bool HasMember(NetworkIdentifier networkIdentifier)
		{
			return this.TryGetMember(networkIdentifier, out Member member);
		}

		public bool TryGetMember(NetworkIdentifier networkIdentifier, out Member member)
		{
			member = this.members.Find(candidate => candidate.NetworkIdentifier == networkIdentifier);
			return member != null;
		}

		public void SetMemberData(string key, string value)
		{
			this.LocalMember[key] = value;
		}

		public void Kick(NetworkIdentifier networkIdentifier)
		{
			this.OnMemberKickRequest(new MemberKickRequestEventArgs(networkIdentifier));
		}

		public void Kick(NetworkIdentifier networkIdentifier, int reason)
		{
			this.OnMemberKickRequest(new MemberKickRequestEventArgs(networkIdentifier, reason));
		}

		public void Kick(Member member, NetworkConnectionError reason)
		{
			this.Kick(member.NetworkIdentifier, (int)reason);
		}

		public void SendChatMessage(string message)
		{
			this.OnChatMessageReceived(new Chat.ChatMessageReceivedEventArgs(this.LocalMember.NetworkIdentifier, message, Cyrotor.Framework.Session.Chat.ChatMessageFlags.None));
		}

		public void SetLastMessage(string message)
		{
			this.LastMessage = message;
		}

		public void PostStateChange(Type type, params object[] parameters)
		{
			this.FiniteStateMachine.PostStateChange(type, parameters);
		}

		public void SetMetadataPolicy(string key, MetadataPolicy policy)
		{
			this.Metadata.SetMetadataPolicy(key, policy);
		}

		public virtual void Update()
		{
			this.FiniteStateMachine.Update();
		}

		public virtual void LateUpdate()
		{
		}

		internal void Initialize()
		{
			this.InitializeMetadataPolicies();
		}

		internal void Shutdown()
		{
			this.FiniteStateMachine.Abort();
			this.Close();
		}

		internal IEnumerator DoShutdownSession()
		{
			yield return this.DoShutdown();
		}

		protected virtual void InitializeMetadataPolicies()
		{
		}

		protected virtual IEnumerator DoShutdown()
		{
			yield break;
		}

		protected void AddMember(Member member)
		{
			if (member != null && !this.members.Contains(member))
			{
				this.members.Add(member);
				this.OnMemberChange(new MemberChangeEventArgs(MemberChangeAction.Added, member));
			}
		}

		protected void RemoveMember(Member member)
		{
			if (this.members.Remove(member))
			{
				this.OnMemberChange(new MemberChangeEventArgs(MemberChangeAction.Removed, member));
			}
		}

		protected void ChangeHost(NetworkIdentifier newHost)
		{
			NetworkIdentifier previousHost = this.HostIdentifier;
			this.HostIdentifier = newHost;
			this.OnHostChange(new HostChangeEventArgs(previousHost, newHost));
		}

		protected virtual void OnHostChange(HostChangeEventArgs e)
		{
			this.HostChange?.Invoke(this, e);
		}

		protected virtual void OnMemberChange(MemberChangeEventArgs e)
		{
			this.MemberChange?.Invoke(this, e);
		}

		protected virtual void OnMetadataChange(MetadataChangeEventArgs e)
		{
			this.MetadataChange?.Invoke(this, e);
		}

		protected virtual void OnMemberKickRequest(MemberKickRequestEventArgs e)
		{
			this.MemberKickRequest?.Invoke(this, e);
		}

		protected virtual void OnChatMessageReceived(Chat.ChatMessageReceivedEventArgs e)
		{
			this.ChatMessageReceived?.Invoke(this, e);
		}

		protected virtual void OnSessionChange(SessionChangeEventArgs e)
		{
			this.SessionChange?.Invoke(this, e);
		}

		private void OnOpened(SessionMode previousMode)
		{
			this.IsOpening = true;
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Open, this));
			this.IsOpening = false;
			this.IsOpened = true;
			this.IsHosting = true;
			this.HostIdentifier = this.LocalMember.NetworkIdentifier;
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Opened, this));
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Hosting, this));
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Join, this));
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Joined, this));
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Loaded, this));
			this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Selected, this));
			if (previousMode != this.SessionMode)
			{
				this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.MultiplayerModeChanged, this));
			}
		}

		private void FiniteStateMachine_StateChange(object sender, FiniteStateChangeEventArgs e)
		{
			this.OnSessionChange(new SessionChangeEventArgs(e.Action == FiniteStateChangeAction.Begin ? SessionChangeAction.StateMachine_StateBegin : SessionChangeAction.StateMachine_StateEnd, this));
		}

		private void OnOpenFailed(string message, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			var exception = new SessionOpenException(message);
			if (exceptionHandler == null)
			{
				throw exception;
			}
			exceptionHandler(this, new CoroutineExceptionEventArgs(exception));
		}

		private void Metadata_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			this.OnMetadataChange(new MetadataChangeEventArgs(e.Key, e.Value, this.LocalMember.NetworkIdentifier));
		}
	}
}
