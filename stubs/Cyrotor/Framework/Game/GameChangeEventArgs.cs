// Stand-in for the framework's game change event.
using System;

namespace Cyrotor.Framework.Game
{
	public enum GameChangeAction
	{
		Create,
		Start,
		Started,
		Changed,
		Abort,
		Erase
	}

	public class GameChangeEventArgs : EventArgs
	{
		public GameChangeEventArgs(GameChangeAction action, Game game, Exception exception = null)
		{
			this.Action = action;
			this.Game = game;
			this.Exception = exception;
		}

		public GameChangeAction Action { get; }

		public Game Game { get; }

		public Exception Exception { get; }
	}
}
