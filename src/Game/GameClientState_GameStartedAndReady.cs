using System.Collections;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state is entered once the game has been started and then moves on to waiting for the players.
    /// </summary>
    internal class GameClientState_GameStartedAndReady : GameClientState
    {
        #region Constructor

        public GameClientState_GameStartedAndReady(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Passes straight through. This state only marks the point after the game has started and
        /// before players are awaited.
        /// </summary>
        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun();

            this.GameClient.PostStateChange(typeof(GameClientState_WaitingForPlayers));
        }

        #endregion Methods
    }
}
