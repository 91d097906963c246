using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state authenticates the client session during rehosting and then resumes playing the game.
    /// </summary>
    internal class GameClientState_Rehost_Authentication : GameClientState_Authentication
    {
        #region Constructor

        public GameClientState_Rehost_Authentication(GameClient gameClient) : base(gameClient)
        {
        }

        /// <summary>
        /// Carries the Rehost option so PlayingGame does not set up the sandbox a second time.
        /// </summary>
        protected override void OnAuthenticationSuccess()
        {
            this.GameClient.PostStateChange(typeof(GameClientState_PlayingGame), GameClientStateOptions.Rehost);
        }

        #endregion Constructor
    }
}
