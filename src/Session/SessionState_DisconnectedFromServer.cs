/*
 * Adds nothing to SessionState; the base handlers, including shutdown on session stop, apply.
 */
using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_DisconnectedFromServer : SessionState
	{
		public SessionState_DisconnectedFromServer(Cyrotor.Mercury.Session.Session session) : base(session)
		{
		}
	}
}
