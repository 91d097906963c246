/*
 * Shows the current state names of the session's game client and game server in an overlay window,
 * or a waiting message while the session service, the session, the client or the server is not yet
 * available. The service is looked up lazily on repaint events, and both names are drawn on every
 * IMGUI event once the session exists.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_GameClientServer : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private ISessionService sessionService;

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical((GUIStyle)"Widget.ClientArea", new GUILayoutOption[1] { GUILayout.ExpandWidth(true) });
            if (sessionService != null)
            {
                if (sessionService.Session != null)
				{
                    // The cast assumes the service's session is the concrete Session type, and any
                    // other implementation throws InvalidCastException here.
                    Session.Session session = (Session.Session)sessionService.Session;
                    if (session.GameClient != null)
					{
                        DrawGameClient(session.GameClient);
					}
                    else
					{
						GUILayout.Label("Waiting for the game server...");
					}
                    // The server is checked separately from the client, so a client state can be
                    // shown before the server exists.
                    if (session.GameServer != null)
					{
                        DrawGameServer(session.GameServer);
					}
                    else
					{
						GUILayout.Label("Waiting for the game server...");
					}
				}
				else
				{
					GUILayout.Label("Waiting for the session...");
				}
			}
			else
			{
				GUILayout.Label("Waiting for the session service...");
				if (Event.current.type == EventType.Repaint)
				{
                    // The lookup is repeated on each repaint until it returns a service, and after
                    // that the cached service is used.
                    sessionService = Services.GetService<ISessionService>();
				}
			}
			GUILayout.EndVertical();
		}

		private static void DrawGameClient(GameClient gameClient)
		{
			GUILayout.Label(gameClient.CurrentStateName, Array.Empty<GUILayoutOption>());
		}

		private static void DrawGameServer(GameServer gameServer)
		{
			GUILayout.Label(gameServer.CurrentStateName, Array.Empty<GUILayoutOption>());
		}
	}
}
