namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The connection state of a game client slot as the multiplayer UI shows it.
	/// </summary>
	public enum UIGameClientState
	{
		None,
		Unknown,
		Closed,
		Connecting,
		InGame,
		Host,
		Disconnected
	}
}
