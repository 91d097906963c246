using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// Gives access to the current Game.
	/// </summary>
	internal interface IGameService : IService
	{
		/// <summary>
		/// Raised when a game is created, started, aborted or erased.
		/// </summary>
		event EventHandler<GameChangeEventArgs> GameChange;

		Game Game { get; }

		/// <summary>
		/// Creates and starts a game of the given type; GameChange reports its progress.
		/// </summary>
		void StartGameOfType(Type gameType);

		/// <summary>
		/// Shuts the current game down, if any, without waiting for the end.
		/// </summary>
		void ShutdownGame();

		/// <summary>
		/// Shuts the current game down, if any, and ends once it is erased.
		/// </summary>
		IEnumerator DoShutdownGame();
	}
}
