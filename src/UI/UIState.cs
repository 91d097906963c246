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
		ReadyForInGame,

		/// <summary>
		/// The UI has taken in the loaded databases and started loading its windows: the same stage as LoadingOutGame.
		/// </summary>
		DatabaseLoaded = UIState.LoadingOutGame,

		/// <summary>
		/// The in-game UI is up: the same stage as ReadyForInGame, under the name the in-game callers compare against.
		/// </summary>
		InGame = UIState.ReadyForInGame,

		/// <summary>
		/// The in-game windows are loaded: the same stage as ReadyForInGame.
		/// </summary>
		InGameWindowsLoaded = UIState.ReadyForInGame,

		/// <summary>
		/// The UI shows the game's presentation: the same stage as ReadyForInGame.
		/// </summary>
		Presentation = UIState.ReadyForInGame
	}
}
