namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// UI lifecycle states; Undefined is the default value (0).
	/// </summary>
	public enum UIState
	{
		Undefined,
		Shutdown,
		ShuttingDown,
		Starting,
		SceneLoaded,
		Started,
		LoadingOutGame,
		ReadyForOutGame,
		LoadingInGame,
		ReadyForInGame
	}
}
