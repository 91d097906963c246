/*
 * Host-side launch step between the lobby and joining the game. It flags the session as loading
 * and runs a two-second countdown unless it is skipped. It then prepares the loading screen,
 * starts the game server through Session.DoStartNewGameServer and hands over to
 * SessionState_JoinGame.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Simulation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_HostGame : SessionState
	{
		public SessionState_HostGame(Cyrotor.Mercury.Session.Session session) : base(session)
		{
		}

		public override void Begin(params object[] parameters)
		{
			base.Begin(parameters);
			// Cleared on each Begin; set only when the countdown runs.
			this.locked = false;
		}

		protected override IEnumerator DoRun(params object[] parameters)
		{
			yield return base.DoRun(parameters);
			base.Session.Metadata.SetMetadata<bool>("LoadingGame", true);
			base.Session.Metadata.SetMetadata<int>("gs", 2);
			// LAN lobbies stop accepting joins once the launch starts.
			if (base.Session.SessionMode == SessionMode.LAN)
			{
				base.Session.Lobby.SetLobbyJoinable(false);
			}
			// The countdown is skipped only for online sessions with SkipCountdown set; every
			// other session waits two seconds and sets locked.
			if (!(base.Session.Metadata.GetMetadata<bool>("SkipCountdown", false) && base.Session.SessionMode == SessionMode.Online))
			{
				this.locked = true;
				yield return Coroutine.DoWaitForSeconds(1f);
				yield return Coroutine.DoWaitForSeconds(1f);
			}
			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
			if (runtimeService != null && runtimeService.Runtime != null && runtimeService.Runtime.RuntimeModules != null && runtimeService.Runtime.RuntimeModules.Count >= 1)
			{
				// Modules are scanned from last to first, so the latest non-Elements module that
				// has a background supplies the image.
				foreach (RuntimeModule current in runtimeService.Runtime.RuntimeModules.Reverse<RuntimeModule>())
				{
					if (current.RuntimeModuleType != RuntimeModuleType.Elements && current.LoadingScreenBackground != null)
					{
						LoadingScreen.ChangeBackgroundImage(current.LoadingScreenBackground, true);
						break;
					}
				}
			}
			LoadingScreen.Lock("launchgame");
			LoadingScreen.ClearProgress();
			LoadingScreen.ClearRanges();
			LoadingScreen.SetRange("Session.DoStartNewGameServer", 0.05f);
			IUIService uiService = Services.GetService<IUIService>();
			// The UI loading range is reserved only while in-game windows are not yet loaded.
			if (uiService != null && uiService.UIState < UIState.InGameWindowsLoaded)
			{
				LoadingScreen.SetRange("UI.LoadIngameWindows", 0.3f);
			}
			IViewService viewService = Services.GetService<IViewService>();
			if (viewService != null)
			{
				viewService.PostViewChange("Empty", new object[0]);
			}
			yield return base.Session.DoStartNewGameServer();
			base.Session.PostStateChange(typeof(SessionState_JoinGame), new object[0]);
			yield break;
		}

		/// <summary>
		/// Only logs when AllReady turns false before the countdown has locked the state; the
		/// launch carries on.
		/// </summary>
		protected override void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			string key = e.Key;
			if (key != null && key == "AllReady" && !this.locked && !base.Session.Metadata.GetMetadata<bool>("AllReady", false))
			{
				Diagnostics.Log("Metadata 'AllReady' has changed to 'false' while session state 'SessionState_HostGame' wasn't locked yet.");
			}
		}

		private bool locked;
	}
}
