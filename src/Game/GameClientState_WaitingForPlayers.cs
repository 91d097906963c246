using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state is entered when the game has been started but not actually simulating yet. It waits for all players to be ready to play the game.
    /// </summary>
    internal class GameClientState_WaitingForPlayers : GameClientState
    {
        #region Constructor

        public GameClientState_WaitingForPlayers(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion Constructor

        #region Methods

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);

            // Subscribing before the check below means a "PlayingGame" change cannot be missed
            // between the two.
            this.GameClient.Session.Metadata.MetadataChange += Session_MetadataChange;

            // Covers the case where the flag was already true before this state began, when no
            // change event would fire.
            if (this.GameClient.Session.Metadata.GetMetadata<bool>("PlayingGame") == true)
            {
                this.GameClient.PostStateChange(typeof(GameClientState_PlayingGame));
            }
        }

        public override void End(bool abort)
        {
            base.End(abort);

            this.GameClient.Session.Metadata.MetadataChange -= Session_MetadataChange;
        }

        private void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
        {
            // Reacts only to this one key turning true; a change to false is ignored.
            if (e.Key == "PlayingGame" && this.GameClient.Session.Metadata.GetMetadata<bool>(e.Key) == true)
            {
                this.GameClient.PostStateChange(typeof(GameClientState_PlayingGame));
            }
        }

        #endregion Methods
    }
}
