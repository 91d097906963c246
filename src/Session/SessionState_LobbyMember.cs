/*
 * Lobby state for a member who does not own the lobby. Begin loads game options from the session.
 * The state moves to SessionState_JoinGame once everyone is ready, and it reacts to a change of
 * lobby owner.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Session.Chat;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_LobbyMember : SessionState_LobbyUser
	{
		public SessionState_LobbyMember(Cyrotor.Mercury.Session.Session session) : base(session)
		{
		}

		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);
			Services.GetService<IGameOptionsService>().LoadFromSession();
		}

		protected override void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			base.Session_MetadataChange(sender, e);
			string key = e.Key;
			SessionSlot sessionSlot;
			// The local member must hold a slot; one without a slot stays here, and the host kicks
			// such members in SessionState_JoinGame.
			if (key != null && key == "AllReady" && base.Session.Metadata.GetMetadata<bool>("AllReady", false) && base.Session.Slots.TryGetSlot(base.Session.LocalMember, out sessionSlot))
			{
				base.Session.PostStateChange(typeof(SessionState_JoinGame), new object[0]);
			}
		}

		protected override void Session_HostChange(object sender, HostChangeEventArgs e)
		{
			// When the "GSD" metadata is set, losing the owner ends the session for this member
			// with a popup and the out-of-game runtime state.
			if (base.Session.Metadata.GetMetadata<bool>("GSD"))
			{
				ExceptionPopup popup = new ExceptionPopup();
				popup.Title = TextUtils.Localize("%NetworkConnectionLostTitle", false);
				popup.Message = TextUtils.Localize("%LobbyOwnerLeftWithGameSaveDescriptor", false);
				IRuntimeService service = Services.GetService<IRuntimeService>();
				service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[]
				{
					popup
				});
				return;
			}
			MemberData memberData;
			if (base.Session.TryGetMemberData(base.Session.Lobby.LobbyOwner.NetworkIdentifier, out memberData))
			{
				// The chat text is a localization key and the new owner's name, joined by a comma.
				base.Session.Chat.PostMessage("%SystemChatMessage_LobbyOwnerChanged," + memberData.UserName, ChatMessageFlags.Red | ChatMessageFlags.Bold);
			}
			// If this member became the host, it switches to the lobby owner's state.
			if (e.IsHosting)
			{
				base.Session.PostStateChange(typeof(SessionState_LobbyOwner), new object[0]);
			}
		}
	}
}
