// Stand-in for the framework's matchmaking manager: no lobby service is reachable.
using System;
using System.Collections;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Matchmaking
{
	public class MatchmakingManager : Manager, IMatchmakingService
	{
		public string GetLobbyData(NetworkIdentifier lobbyIdentifier, string key)
		{
			return null;
		}

		public AsyncOperation<LobbyListRequested> RequestLobbyList(Action<LobbyListRequested> callback)
		{
			var answer = new LobbyListRequested(MatchmakingResult.Unavailable, null);
			callback?.Invoke(answer);
			return new AsyncOperation<LobbyListRequested>(answer);
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IMatchmakingService>(this);
			yield return base.DoBindServices();
		}
	}
}
