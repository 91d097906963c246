// Stand-in for the framework's session service.
using System;
using System.Collections;

namespace Cyrotor.Framework.Session
{
	public interface ISessionService : IService
	{
		event EventHandler<SessionChangeEventArgs> SessionChange;

		Session Session { get; }

		void StartSessionOfType(Type sessionType);

		void ShutdownSession();

		IEnumerator DoShutdownSession();
	}
}
