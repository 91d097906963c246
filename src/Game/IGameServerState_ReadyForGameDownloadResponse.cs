namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// Marks a game server state in which the server answers the clients' requests to download the
	/// game. While the current state does not implement it, the requests stay pending.
	/// </summary>
	internal interface IGameServerState_ReadyForGameDownloadResponse
	{
	}
}
