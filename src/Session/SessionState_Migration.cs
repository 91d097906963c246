/*
 * A session state that adds nothing to the base SessionState beyond its constructor.
 */
namespace Cyrotor.Mercury.Session
{
	internal class SessionState_Migration : SessionState
	{
		public SessionState_Migration(Session session) : base(session)
		{ }
	}
}
