// Stand-in for the framework's matchmaking service.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Matchmaking
{
	public enum MatchmakingResult
	{
		Success,
		Failure,
		Unavailable
	}

	public class LobbyListRequested
	{
		public LobbyListRequested(MatchmakingResult result, Lobby[] lobbies)
		{
			this.Result = result;
			this.Lobbies = lobbies ?? new Lobby[0];
		}

		public MatchmakingResult Result { get; }

		public Lobby[] Lobbies { get; }
	}

	public interface IMatchmakingService : IService
	{
		string GetLobbyData(NetworkIdentifier lobbyIdentifier, string key);

		AsyncOperation<LobbyListRequested> RequestLobbyList(Action<LobbyListRequested> callback);
	}
}
