using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state starts the game simulation.
    /// </summary>
    internal class GameClientState_StartGame : GameClientState
    {
        #region Constructor

        public GameClientState_StartGame(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// A host that has no game yet only hooks the event here. Something else is expected to
        /// start its game.
        /// </summary>
        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun();
            
            // Get a game service.
            IGameService gameService = Services.GetService<IGameService>();
            if (gameService == null)
            {
                throw new MissingServiceException(typeof(IGameService));
            }

            // If a game has already been instantiated, we can assume it's a save we loaded and we can just skip to the next step.
            if (gameService.Game != null)
            {
                // Bypass the game initialization steps and move forward to the next game client state.
                this.GameClient.PostStateChange(typeof(GameClientState_GameStartedAndReady));
                yield break;
            }

            // Hook to the game service game change event.
            gameService.GameChange -= GameService_GameChange;
            gameService.GameChange += GameService_GameChange;

            // Clients start the game once the in-game windows are loaded
            if (this.GameClient.Session.IsHosting == false)
            {
                IUIService uiService = Services.GetService<IUIService>();

                // Wait until the in-game windows have been loaded
                yield return uiService.DoWaitForInGameWindowsToBeLoaded();
                
                // Request the game service to start the game with a specific game class.
                gameService.StartGameOfType(typeof(Game));

                // Wait 60 seconds at most for timeout
                yield return Coroutine.DoWaitForSeconds(60.0f);
                throw new TimeoutException(String.Format("Failed to start a new game of type '{0}' in time.", typeof(Game).FullName));
            }            
        }

        private void GameService_GameChange(object sender, GameChangeEventArgs e)
        {
            switch (e.Action)
            {
                case GameChangeAction.Started:
                    {
                        // Check for any exception raised while starting the game
                        if (e.Exception != null)
                        {
                            // Update the FSM
                            Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new ExceptionPopup(e.Exception));
                            return;
                        }

                        this.GameClient.PostStateChange(typeof(GameClientState_GameStartedAndReady));
                    }
                    break;
            }
        }

        #endregion Methods
    }
}
