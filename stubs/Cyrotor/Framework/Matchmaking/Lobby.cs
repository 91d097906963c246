// Stand-in for the framework's matchmaking lobby.
namespace Cyrotor.Framework.Matchmaking
{
	public class Lobby
	{
		public Cyrotor.Framework.Networking.NetworkIdentifier NetworkIdentifier { get; set; }

		public LobbyType LobbyType { get; set; }

		public Cyrotor.Framework.Networking.NetworkIdentifier LobbyOwner { get; set; }

		public string SessionName { get; set; }

		public int SlotsCount { get; set; }

		public int OccupiedSlotCount { get; set; }
	}
}
