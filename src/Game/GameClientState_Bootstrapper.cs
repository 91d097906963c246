using System.Collections;

namespace Cyrotor.Mercury.Game
{
    internal class GameClientState_Bootstrapper : GameClientState
    {
        public GameClientState_Bootstrapper(GameClient gameClient) : base(gameClient)
        {
        }

        /// <summary>
        /// Only routes to ConnectingToServer. No work is done here.
        /// </summary>
        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun();

            // As we are the local game client; connect to local game server.
            this.GameClient.PostStateChange(typeof(GameClientState_ConnectingToServer));
        }
    }
}
