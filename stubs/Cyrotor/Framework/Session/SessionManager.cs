// Stand-in for the framework's session manager: holds the current session and updates it.
using System;
using System.Collections;

namespace Cyrotor.Framework.Session
{
	public class SessionManager : Manager, ISessionService
	{
		public event EventHandler<SessionChangeEventArgs> SessionChange;

		public Session Session { get; private set; }

		public void StartSessionOfType(Type sessionType)
		{
			if (sessionType == null || !typeof(Session).IsAssignableFrom(sessionType))
			{
				throw new ArgumentException("Invalid session type.", nameof(sessionType));
			}
			this.ShutdownSession();
			Session session = (Session)Activator.CreateInstance(sessionType, true);
			this.Session = session;
			session.SessionChange += this.Session_SessionChange;
			session.Initialize();
			this.Session_SessionChange(session, new SessionChangeEventArgs(SessionChangeAction.Created, session));
		}

		public void ShutdownSession()
		{
			Session session = this.Session;
			if (session == null)
			{
				return;
			}
			this.Session = null;
			session.Shutdown();
			session.SessionChange -= this.Session_SessionChange;
			this.SessionChange?.Invoke(this, new SessionChangeEventArgs(SessionChangeAction.Destroyed, session));
		}

		public IEnumerator DoShutdownSession()
		{
			Session session = this.Session;
			if (session != null)
			{
				yield return session.DoShutdownSession();
			}
			this.ShutdownSession();
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<ISessionService>(this);
			yield return base.DoBindServices();
		}

		protected virtual void LateUpdate()
		{
			this.Session?.LateUpdate();
		}

		private void Session_SessionChange(object sender, SessionChangeEventArgs e)
		{
			this.SessionChange?.Invoke(this, e);
		}
	}
}
