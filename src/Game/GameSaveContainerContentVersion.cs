namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// How a save's container is laid out. V0 holds the whole save in one file (as the legacy saves
	/// were); V1 holds the descriptor, the sandbox and the AI in three entries.
	/// </summary>
	public enum GameSaveContainerContentVersion : byte
	{
		V0 = 0,

		V1 = 1
	}
}
