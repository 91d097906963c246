/*
 * On entering, after the base Begin, asks the runtime state machine to change to the out-of-game
 * state with a null argument. The session state machine thus drives a runtime state change.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_Unstaging : SessionState
	{
		public SessionState_Unstaging(Session session) : base(session)
		{ }

		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);

			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
		}
	}
}
