/*
 * Stays while the game client is connected. The check runs once when DoRun starts and again on
 * each change of "GameClientConnected", and a false value moves the session to
 * SessionState_DisconnectedFromServer.
 */
namespace Cyrotor.Mercury.Session
{
    using System.Collections;
    using Cyrotor.Framework.Session;

    internal class SessionState_ConnectedToServer : SessionState
    {
        private void CheckConnection()
        {
            bool metadata = base.Session.Metadata.GetMetadata<bool>("GameClientConnected");
            if (!metadata)
            {
                base.Session.PostStateChange(typeof(SessionState_DisconnectedFromServer), new object[0]);
            }
        }

        /// <summary>
        /// The first check catches a disconnect that happened before this state began listening.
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
            if (key != null && key == "GameClientConnected")
            {
                this.CheckConnection();
            }
        }

        public SessionState_ConnectedToServer(Cyrotor.Mercury.Session.Session session) : base(session)
        {
        }
    }
}
