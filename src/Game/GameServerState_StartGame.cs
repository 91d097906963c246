/*
 * Server state that starts a new game. After the base run, it skips ahead if a game already
 * exists; otherwise it shuts down through the game service, waits for in-game windows, subscribes
 * to game change notifications and asks for a new game. The GameChange handler moves the server to
 * the started-and-ready state on success. On failure it sends the runtime out of game with an
 * exception popup. End removes the handler, and a run still going after 180 seconds throws a
 * timeout.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Game
{
	internal class GameServerState_StartGame : GameServerState
	{
		public GameServerState_StartGame(GameServer gameServer) : base(gameServer) { }

		public override void End(bool abort)
		{
			base.End(abort);

			IGameService gameService = Services.GetService<IGameService>();
			if (gameService == null)
			{
				throw new MissingServiceException(typeof(IGameService));
			}
			// This removal pairs with the subscription made in DoRun, so the handler no longer
			// reacts once this state has ended.
			gameService.GameChange -= new EventHandler<GameChangeEventArgs>(GameService_GameChange);
		}

		protected override IEnumerator DoRun(params object[] parameters)
		{
			yield return base.DoRun(new object[0]);

			IGameService gameService = Services.GetService<IGameService>();
			if (gameService == null)
			{
				throw new MissingServiceException(typeof(IGameService));
			}

			if (gameService.Game != null)
			{
				// Discard this step if a game already exists
				this.GameServer.PostStateChange(typeof(GameServerState_GameStartedAndReady), new object[0]);
				yield break;
			}
			else
			{
				// Make sure the previous game is shutdown before starting a new one
				yield return gameService.DoShutdownGame();
			}

			// Wait on InGame windows to be loaded before starting the game
			IUIService uiService = Services.GetService<IUIService>();
			yield return uiService.DoWaitForInGameWindowsToBeLoaded();

            // Request that a new game be started
            // Avoid subscribing the handler twice
            gameService.GameChange -= new EventHandler<GameChangeEventArgs>(GameService_GameChange);
            gameService.GameChange += new EventHandler<GameChangeEventArgs>(GameService_GameChange);

            gameService.StartGameOfType(typeof(Cyrotor.Mercury.Game.Game));

			// If this coroutine is still running when the 180-second wait ends, the start is
			// treated as failed and the next line throws.
			yield return Coroutine.DoWaitForSeconds(180f);

		    throw new TimeoutException(string.Format("Failed to start a new game of type '{0}' in time.", typeof(Cyrotor.Mercury.Game.Game).FullName));
		}

		private void GameService_GameChange(object sender, GameChangeEventArgs e)
		{
			// Only the Changed action is handled; any other action is ignored.
			switch (e.Action)
			{
			case GameChangeAction.Changed:
				if (e.Exception != null)
				{
					Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_OutGame), new object[] { new Cyrotor.Mercury.Runtime.ExceptionPopup(e.Exception) });
				}
				else
				{
					this.GameServer.PostStateChange(typeof(GameServerState_GameStartedAndReady), new object[0]);
				}
				break;
			}
		}
	}
}
