// Stand-in for the framework's session manager: holds the current session, updates it (its state machine in the frame's update, before the coroutines; the rest late), reports its start and shutdown and passes on the session's own changes.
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
			session.Initialize();
			this.Session = session;
			session.SessionChange += this.Session_SessionChange;
			this.OnSessionChange(SessionChangeAction.Creation, session);
			this.OnSessionChange(SessionChangeAction.Created, session);
			this.OnSessionChange(SessionChangeAction.Started, session);
		}

		public void ShutdownSession()
		{
			IEnumerator shutdown = this.DoShutdownSession();
			var coroutine = new Coroutine(shutdown);
			while (!coroutine.IsFinished)
			{
				coroutine.Run();
			}
		}

		public IEnumerator DoShutdownSession()
		{
			Session session = this.Session;
			if (session == null)
			{
				yield break;
			}
			this.OnSessionChange(SessionChangeAction.Stopping, session);
			this.OnSessionChange(SessionChangeAction.ShuttingDown, session);
			yield return session.DoShutdownSession();
			session.Shutdown();
			session.SessionChange -= this.Session_SessionChange;
			this.Session = null;
			this.OnSessionChange(SessionChangeAction.ShutteddDown, session);
			this.OnSessionChange(SessionChangeAction.Stopped, session);
			this.OnSessionChange(SessionChangeAction.Deleted, session);
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<ISessionService>(this);
			yield return base.DoBindServices();
		}

		protected virtual void Update()
		{
			this.Session?.Update();
		}

		protected virtual void LateUpdate()
		{
			this.Session?.LateUpdate();
		}

		private void OnSessionChange(SessionChangeAction action, Session session)
		{
			this.SessionChange?.Invoke(this, new SessionChangeEventArgs(action, session));
		}

		private void Session_SessionChange(object sender, SessionChangeEventArgs e)
		{
			this.SessionChange?.Invoke(this, e);
		}
	}
}
