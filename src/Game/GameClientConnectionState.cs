/*
 * Connection states with no explicit values, so AuthenticatedToServer is 0, the default, and
 * DisconnectedFromServer is 7.
 */
namespace Cyrotor.Mercury.Game
{
	public enum GameClientConnectionState
	{
		AuthenticatedToServer,
		AuthenticatingToServer,
		AuthenticationToServerHasFailed,
		ConnectedToServer,
		ConnectingToServer,
		ConnectionToServerHasFailed,
		ConnectionToServerHasTimedOut,
		DisconnectedFromServer
	}
}
