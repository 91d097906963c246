/*
 * Handles the local member being kicked from the lobby: Begin logs the member's user and network
 * identifiers and at once posts SessionState_Unstaging.
 */
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.AI;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_Kicked : SessionState
	{
		public SessionState_Kicked(Cyrotor.Mercury.Session.Session session) : base(session)
		{
		}

		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);
			// When the first parameter is a MemberKickReason, it is logged and forwarded to
			// SessionState_Unstaging; otherwise Unstaging gets no parameters.
			if (parameters != null && parameters.Length > 0 && parameters[0] is MemberKickReason)
			{
				MemberKickReason memberKickReason = (MemberKickReason)parameters[0];
				Diagnostics.Log(string.Concat(new string[]
				{
					"Local member (user identifier: ",
					this.Session.LocalMember.UserCredentials.UserIdentifier.ToString(),
					", network identifier: ",
					this.Session.LocalMember.NetworkIdentifier.ToString(),
					") was kicked out of the lobby (reason: ",
					memberKickReason.ToString(),
					"); leaving now..."
				}));
				this.Session.PostStateChange(typeof(SessionState_Unstaging), new object[]
				{
					memberKickReason
				});
				// Returning here stops the second, reason-less transition from being posted as
				// well.
				return;
			}
			Diagnostics.Log(string.Concat(new string[]
			{
				"Local member (user identifier: ",
				this.Session.LocalMember.UserCredentials.UserIdentifier.ToString(),
				", network identifier: ",
				this.Session.LocalMember.NetworkIdentifier.ToString(),
				") was kicked out of the lobby; leaving now..."
			}));
			this.Session.PostStateChange(typeof(SessionState_Unstaging), new object[0]);
		}
	}
}
