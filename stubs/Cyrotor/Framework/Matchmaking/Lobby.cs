// Stand-in for the framework's matchmaking lobby.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Matchmaking
{
	public class Lobby
	{
		public event EventHandler<LobbyMemberDataChangeEventArgs> LobbyMemberDataChange;

		public NetworkIdentifier NetworkIdentifier { get; set; }

		public LobbyType LobbyType { get; set; }

		public Session.Member LobbyOwner { get; set; }

		public string SessionName { get; set; }

		public int SlotsCount { get; set; }

		public int OccupiedSlotCount { get; set; }

		public void OnLobbyMemberDataChange(NetworkIdentifier networkIdentifier, string key, string value)
		{
			this.LobbyMemberDataChange?.Invoke(this, new LobbyMemberDataChangeEventArgs(networkIdentifier, key, value));
		}
	}

	public class LobbyMemberDataChangeEventArgs : EventArgs
	{
		public LobbyMemberDataChangeEventArgs(NetworkIdentifier networkIdentifier, string key, string value)
		{
			this.NetworkIdentifier = networkIdentifier;
			this.Key = key;
			this.Value = value;
		}

		public NetworkIdentifier NetworkIdentifier { get; }

		public string Key { get; }

		public string Value { get; }
	}
}
