/*
 * Waits for the game client to be both connected and authenticated, then moves to
 * SessionState_ConnectedToServer; the condition is checked on start and whenever either flag
 * changes.
 */
namespace Cyrotor.Mercury.Session
{
    using System.Collections;
    using Cyrotor.Framework.Session;

    internal class SessionState_ConnectingToServer : SessionState
    {
        private void CheckConnection()
        {
            bool connected = base.Session.Metadata.GetMetadata<bool>("GameClientConnected");
            bool authenticated = base.Session.Metadata.GetMetadata<bool>("GameClientAuthenticated");
            // Both flags are required; a connected but unauthenticated client keeps waiting here.
            if (connected && authenticated)
            {
                base.Session.PostStateChange(typeof(SessionState_ConnectedToServer), new object[0]);
            }
        }

        /// <summary>
        /// Checking at start handles flags that were already set before this state subscribed.
        /// </summary>
        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun(parameters);
            this.CheckConnection();
            yield break;

        }

        protected override void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
        {
            string key = e.Key;
            if (key != null && (key == "GameClientAuthenticated" || key == "GameClientConnected"))
            {
                this.CheckConnection();
            }
        }

        public SessionState_ConnectingToServer(Cyrotor.Mercury.Session.Session session) : base(session)
        {
        }
    }
}
