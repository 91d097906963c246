// Stand-in for the framework's matchmaking lobby.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Matchmaking
{
	public class Lobby : ILobbyController
	{
		private readonly System.Collections.Generic.Dictionary<string, string> memberData = new System.Collections.Generic.Dictionary<string, string>();

		public event EventHandler<LobbyMemberDataChangeEventArgs> LobbyMemberDataChange;

		public NetworkIdentifier NetworkIdentifier { get; set; }

		public LobbyType LobbyType { get; set; }

		public Session.Member LobbyOwner { get; set; }

		public string SessionName { get; set; }

		public int SlotsCount { get; set; }

		public int OccupiedSlotCount { get; set; }

		public Session.Member LobbyMember { get; set; }

		public bool IsJoinable { get; private set; } = true;

		public Session.Member GetLobbyOwner()
		{
			return this.LobbyOwner;
		}

		public void SetLobbyOwner(NetworkIdentifier networkIdentifier)
		{
			if (this.LobbyMember != null && this.LobbyMember.NetworkIdentifier == networkIdentifier)
			{
				this.LobbyOwner = this.LobbyMember;
			}
		}

		public void SetLobbyJoinable(bool joinable)
		{
			this.IsJoinable = joinable;
		}

		public string GetLobbyMemberData(NetworkIdentifier networkIdentifier, string key)
		{
			return this.memberData.TryGetValue(networkIdentifier + "/" + key, out string value) ? value : null;
		}

		public void SetLobbyMemberData(NetworkIdentifier networkIdentifier, string key, string value)
		{
			this.memberData[networkIdentifier + "/" + key] = value;
			this.OnLobbyMemberDataChange(networkIdentifier, key, value);
		}

		public void OnLobbyMemberDataChange(NetworkIdentifier networkIdentifier, string key, string value)
		{
			this.LobbyMemberDataChange?.Invoke(this, new LobbyMemberDataChangeEventArgs(this, networkIdentifier, key, value));
		}
	}

	public class LobbyMemberDataChangeEventArgs : EventArgs
	{
		public LobbyMemberDataChangeEventArgs(Lobby lobby, NetworkIdentifier networkIdentifier, string key, string value)
		{
			this.Lobby = lobby;
			this.NetworkIdentifier = networkIdentifier;
			this.Key = key;
			this.Value = value;
		}

		public Lobby Lobby { get; }

		public NetworkIdentifier NetworkIdentifier { get; }

		public string Key { get; }

		public string Value { get; }
	}
}
