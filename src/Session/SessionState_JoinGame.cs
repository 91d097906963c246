/*
 * Starts the game client for every member, host or not, then moves to
 * SessionState_ConnectingToServer. Non-hosts wait two seconds and reset the loading screen, while
 * the host first kicks members that have no slot.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Simulation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_JoinGame : SessionState
	{
		public SessionState_JoinGame(Cyrotor.Mercury.Session.Session session) : base(session)
		{
		}

		protected override IEnumerator DoRun(params object[] parameters)
		{
			yield return base.DoRun(parameters);
			if (!base.Session.IsHosting)
			{
				yield return Coroutine.DoWaitForSeconds(1f);
				yield return Coroutine.DoWaitForSeconds(1f);
				LoadingScreen.Lock("launchgame");
				LoadingScreen.ClearProgress();
				LoadingScreen.ClearRanges();
			}
			else
			{
				// Identifiers are gathered first and kicked afterwards, so Session.Members is not
				// being enumerated while Kick runs.
				List<NetworkIdentifier> identifiersToKick = new List<NetworkIdentifier>();
				foreach (Member member in base.Session.Members)
				{
					SessionSlot sessionSlot;
					if (!base.Session.Slots.TryGetSlot(member.NetworkIdentifier, out sessionSlot))
					{
						identifiersToKick.Add(member.NetworkIdentifier);
					}
				}
				foreach (NetworkIdentifier identifier in identifiersToKick)
				{
					((Cyrotor.Framework.Session.Session)base.Session).Kick(identifier, 3);
				}
			}
			// The weights total 1.0 with the UI range and 0.9 without it, before NormalizeRanges.
			IUIService uiService = Services.GetService<IUIService>();
			if (uiService != null && uiService.UIState < UIState.InGameWindowsLoaded)
			{
				LoadingScreen.SetRange("UI.LoadIngameWindows", 0.1f);
			}
			LoadingScreen.SetRange("Session.DoStartNewGameServer", 0.05f);
			LoadingScreen.SetRange("Session.DoStartNewGameClient", 0.05f);
			LoadingScreen.SetRange("GameClientState_ConnectingToServer.DoConnect", 0.1f);
			LoadingScreen.SetRange("Presentation.DoStart", 0.4f);
			LoadingScreen.SetRange("Presentation.DoPreloadAssets", 0.1f);
			LoadingScreen.SetRange("UI.OnPresentationStarted", 0.2f);
			LoadingScreen.NormalizeRanges();
			// Only non-hosts switch to the empty view here; the host already did so in
			// SessionState_HostGame.
			if (!base.Session.IsHosting)
			{
				IViewService viewService = Services.GetService<IViewService>();
				if (viewService != null)
				{
					viewService.PostViewChange("Empty", new object[0]);
				}
			}
			// DoStartNewGameClient runs to completion before the connecting state is posted.
			yield return base.Session.DoStartNewGameClient();
			base.Session.PostStateChange(typeof(SessionState_ConnectingToServer), new object[0]);
			yield break;
		}
	}
}
