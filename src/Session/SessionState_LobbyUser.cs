/*
 * Base for lobby states that listen to host changes only while active. Begin subscribes
 * Session_HostChange after the base Begin, and End unsubscribes it after the base End. Subclasses
 * override the empty handler and never touch the subscription themselves.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Options;

namespace Cyrotor.Mercury.Session
{
	internal abstract class SessionState_LobbyUser : SessionState
	{
		protected SessionState_LobbyUser(Session session) : base(session)
		{ }

		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);

			this.Session.HostChange += this.Session_HostChange;
		}

		public override void End(bool abort)
		{
			base.End(abort);

			this.Session.HostChange -= this.Session_HostChange;
		}

		protected virtual void Session_HostChange(object sender, HostChangeEventArgs e)
		{ }
	}
}
