/*
 * Draws a debug window that lets a multiplayer host switch "break on network desynchronization" on
 * or off and lets any multiplayer player request a dump. Before drawing any controls it checks, in
 * order, that the runtime service, a loaded runtime, the in-game state, a started presentation and
 * both snapshots exist, and shows a waiting label for the first one missing. The on/off change is
 * sent as a tracked order. Its ticket is kept in a field until the order completes, and the
 * toolbar stays hidden until then.
 */
using Cyrotor;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using System;
using UnityEngine;

public class FloatingWindow_Dump : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	/// <summary>
	/// Null until the window fetches it itself while it is drawn; nothing else assigns it.
	/// </summary>
	protected IRuntimeService RuntimeService { get; private set; }

	protected override void OnBecomeInvisible()
	{
		base.OnBecomeInvisible();
	}

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		// Resets tint colours so the window is drawn untinted whatever colours earlier GUI code
		// left set.
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });
		if (this.RuntimeService != null)
		{
			if (this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.HasBeenLoaded)
			{
				if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState != null)
				{
					// An exact type comparison, so a state derived from RuntimeState_InGame counts
					// as not in game and shows the waiting label.
					if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
					{
						if (Presentation.HasBeenStarted)
						{
							if (Snapshots.GameSnapshot != null && Snapshots.SandboxSnapshot != null)
							{
								ISessionService service = Services.GetService<ISessionService>();
								if (service != null && service.Session.SessionMode == SessionMode.Multiplayer)
								{
									// Non-hosts still see the current setting, but the toolbar is
									// greyed out and cannot be clicked.
									GUI.enabled = service.Session.IsHosting;
									GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
									GUILayout.Label("Break on Desync.", new GUILayoutOption[] { GUILayout.Width(128f) });
									// A non-null ticket means an order is still in flight, so a
									// second order cannot be posted until the first one completes.
									if (this.changeDumpBreakOnNetworkDesynchronization != null)
									{
										GUILayout.Label("Waiting for response...", Array.Empty<GUILayoutOption>());
									}
									else
									{
										// Maps the current flag to a toolbar index: 0 is "No" and
										// 1 is "Yes".
										int networkDesynchronizationSelected = SandboxManager.BreakOnNetworkDesynchronization ? 1 : 0;
										int networkDesynchronizationToggled = GUILayout.Toolbar(networkDesynchronizationSelected, new string[] { "No", "Yes" }, "PopupWindow.ToolbarButton", new GUILayoutOption[]
										{
											GUILayout.ExpandWidth(true)
										});
										// The toolbar returns the clicked index. For example, if
										// the flag is true, then selected is 1, and clicking "No"
										// returns 0, so an order with false is posted.
										if (networkDesynchronizationSelected != networkDesynchronizationToggled)
										{
											OrderChangeDumpBreakOnNetworkDesynchronization order = new OrderChangeDumpBreakOnNetworkDesynchronization(networkDesynchronizationToggled == 1);
											this.changeDumpBreakOnNetworkDesynchronization = SandboxManager.PostAndTrackOrder(order, -1);
											// Clearing the ticket on completion brings the toolbar
											// back on a later frame.
											this.changeDumpBreakOnNetworkDesynchronization.UponCompletion(delegate ()
											{
												this.changeDumpBreakOnNetworkDesynchronization = null;
											});
										}
									}
									GUILayout.EndHorizontal();
									// Restored before the Dump button, so that button is enabled
									// for hosts and non-hosts alike.
									GUI.enabled = true;
									GUILayout.Space(20f);
									if (GUILayout.Button("Dump", new GUILayoutOption[]
									{
										GUILayout.ExpandWidth(true),
										GUILayout.Height(48f)
									}))
									{
										// Nothing tracks this request, so each click posts another
										// one.
										SandboxManager.PostRequest(new RequestDump());
									}
								}
								else
								{
									GUILayout.Label("Cannot change dump options while not playing a multiplayer game.", Array.Empty<GUILayoutOption>());
								}
							}
							else
							{
								GUILayout.Label("Waiting for the presentation...", Array.Empty<GUILayoutOption>());
							}
						}
						else
						{
							GUILayout.Label("Waiting for the presentation...", Array.Empty<GUILayoutOption>());
						}
					}
					else
					{
						GUILayout.Label("Waiting for the runtime state...", Array.Empty<GUILayoutOption>());
					}
				}
				else
				{
					GUILayout.Label("Waiting for the runtime...", Array.Empty<GUILayoutOption>());
				}
			}
			else
			{
				GUILayout.Label("Waiting for the runtime...", Array.Empty<GUILayoutOption>());
			}
		}
		else
		{
			GUILayout.Label("Waiting for the runtime service...", Array.Empty<GUILayoutOption>());
			// Fetching only during Repaint keeps the Layout and Repaint passes of one event cycle
			// drawing the same branch; the new branch appears from the next Layout pass.
			if (Event.current.type == EventType.Repaint)
			{
				this.RuntimeService = Services.GetService<IRuntimeService>();
			}
		}
		GUILayout.EndVertical();
	}

	private PostOrderTicket changeDumpFrequency;
	private PostOrderTicket changeDumpBreakOnNetworkDesynchronization;
}
