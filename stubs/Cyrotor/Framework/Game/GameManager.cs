// Stand-in for the framework's game manager: creates, starts and erases the current game, and reports its start (or the error that stopped it) and the change of game.
using System;
using System.Collections;

namespace Cyrotor.Framework.Game
{
	public class GameManager : Manager
	{
		public event EventHandler<GameChangeEventArgs> GameChange;

		public Game Game { get; private set; }

		public void StartGameOfType(Type gameType)
		{
			if (gameType == null || !typeof(Game).IsAssignableFrom(gameType))
			{
				throw new ArgumentException("Invalid game type.", nameof(gameType));
			}
			this.ShutdownGame();
			Game game = (Game)Activator.CreateInstance(gameType, true);
			this.Game = game;
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Create, game));
			UnityCoroutine.StartCoroutine(this, this.DoStartGame, game, this.StartGame_Exception);
		}

		public void ShutdownGame()
		{
			Game game = this.Game;
			if (game == null)
			{
				return;
			}
			this.Game = null;
			UnityCoroutine.StartCoroutine(this, this.DoEraseGame, game, null);
		}

		public IEnumerator DoShutdownGame()
		{
			Game game = this.Game;
			if (game == null)
			{
				yield break;
			}
			this.Game = null;
			yield return this.DoEraseGame(game);
		}

		protected virtual void OnGameChange(GameChangeEventArgs e)
		{
			this.GameChange?.Invoke(this, e);
		}

		private IEnumerator DoStartGame(Game game)
		{
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Start, game));
			yield return game.DoStart();
			if (this.Game == game)
			{
				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Started, game));
				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Changed, game));
			}
		}

		private IEnumerator DoEraseGame(Game game)
		{
			yield return game.DoShutdown();
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Erase, game));
		}

		private void StartGame_Exception(object sender, CoroutineExceptionEventArgs e)
		{
			Game game = this.Game;
			this.Game = null;
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Abort, game, e.Exception));
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Started, game, e.Exception));
			this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Changed, game, e.Exception));
		}
	}
}
