/*
 * A session state whose Begin only forwards to the base, adding no behaviour of its own.
 */
namespace Cyrotor.Mercury.Session
{
	internal class SessionState_Shutdown : SessionState
	{
		public SessionState_Shutdown(Session session) : base(session)
		{ }


		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);
		}
	}
}
