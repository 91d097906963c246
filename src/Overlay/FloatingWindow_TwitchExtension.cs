/*
 * Draws a debug panel for the Twitch extension service. Each draw shows exactly one of four views,
 * chosen by whether the service has been found, whether a request is pending, and whether it is
 * connected. The service references are looked up lazily while the waiting view is shown. The pin
 * typed in the not-connected view is kept in a field across frames and passed to Connect. The
 * connected view shows test game and empire data and a test request only while the runtime is
 * loaded and in its in-game state.
 */
using Cyrotor;
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.TwitchExtension;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_TwitchExtension : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected ITwitchExtensionService TwitchExtensionService { get; private set; }
		protected IRuntimeService RuntimeService { get; private set; }

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			if (!this.IsVisible)
				return;

			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });
			// The pending check comes before the connection check, so while a request is in flight
			// it hides both the pin entry and the connected view.
			if (this.TwitchExtensionService == null)
			{
				this.DrawWindow_NoService();
			}
			else
			{
				if (this.TwitchExtensionService.PendingRequest)
				{
					this.DrawWindow_PendingRequest();
				}
				else if (!this.TwitchExtensionService.IsConnected)
				{
					this.DrawWindow_NotConnected();
				}
				else
				{
					this.DrawWindow_Connected();
				}
			}
			GUILayout.EndVertical();
		}

		private void DrawWindow_NoAnalytics()
		{
			GUILayout.Label("You need to have the analytics activated for the twitch extension to work !");
		}

		private void DrawWindow_NoService()
		{
			GUILayout.Label("Waiting for the G2G service...");
			// The lookup runs only on Repaint, after the layout pass of that frame, so layout and
			// repaint of one frame always emit the same controls and the new branch starts cleanly
			// on the next frame.
			if (Event.current.type != EventType.Repaint)
				return;
			this.TwitchExtensionService = Services.GetService<ITwitchExtensionService>();
			this.RuntimeService = Services.GetService<IRuntimeService>();
		}

		private void DrawWindow_PendingRequest()
		{
			GUILayout.Label("Pending request...");
		}

		private void DrawWindow_NotConnected()
		{
			// TextField returns the edited text each draw, so the value must be stored back into
			// pin to survive between frames; pin starts as an empty string, not null.
			this.pin = GUILayout.TextField(this.pin);

			if (GUILayout.Button("Connect"))
			{
				this.TwitchExtensionService.Connect(this.pin);
			}
			GUILayout.Label(string.Format("Failures : {0}", this.TwitchExtensionService.ConnexionFailureFlag));
		}

		private void DrawWindow_Connected()
		{
			GUILayout.Label("Connected");
			GUILayout.Space(10f);

			// Each link of the chain is checked before it is dereferenced; the test data and
			// button appear only while the current state is RuntimeState_InGame.
			if (this.RuntimeService != null && this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.HasBeenLoaded && this.RuntimeService.Runtime.FiniteStateMachine.CurrentState != null && this.RuntimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame)
			{
				GUILayout.Label("GameID " + this.TwitchExtensionService.TestGameId);
				GUILayout.Label("EmpireID " + this.TwitchExtensionService.TestEmpireId);
				if (GUILayout.Button("Test request"))
				{
					this.TwitchExtensionService.GetTestRequest();
				}
			}

			GUILayout.Space(10f);

			if (GUILayout.Button("Disconnect"))
			{
				this.TwitchExtensionService.Disconnect();
			}
		}

		private String pin = String.Empty;
	}
}
