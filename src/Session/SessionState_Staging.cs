/*
 * A session state that adds nothing to the base SessionState beyond its constructor.
 */
namespace Cyrotor.Mercury.Session
{
	internal class SessionState_Staging : SessionState
	{
		public SessionState_Staging(Session session) : base(session)
		{ }
	}
}
