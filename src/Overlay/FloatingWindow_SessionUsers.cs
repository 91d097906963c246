/*
 * Draws an overlay window that lists the current session's members by network identifier. When the
 * session has a lobby, it also shows the lobby type and a role column: the current owner is
 * labeled, and every other member gets a button that hands lobby ownership to them. Until the
 * session service is found, the window shows a waiting message and retries the lookup.
 */
using System;
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Matchmaking;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_SessionUsers : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		/// <summary>
		/// Pixel widths for the Net ID and Role columns, shared by the header and every row so that
		/// they line up.
		/// </summary>
		private static readonly float[] ColumnsLength = new float[]
		{
			150,
			50,
		};

		private ISessionService sessionService;

		protected override void OnDrawWindowClientArea(Int32 instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			// Client area
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

			if (this.sessionService != null)
			{
				if (this.sessionService.Session != null)
				{
					if (this.sessionService.Session.Lobby != null)
					{
						GUILayout.Label("LobbyType: " + this.sessionService.Session.Lobby.LobbyType.ToString());

					}
					// The header is drawn even without a lobby, in which case rows show only the
					// Net ID column.
					DrawSessionUserHeader();
					foreach(var sessionUser in this.sessionService.Session.Members)
					{
						DrawSessionUser(sessionUser, this.sessionService.Session.Lobby);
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
				// Assigning only during the Layout event keeps Layout and the following Repaint
				// drawing the same controls, which GUILayout requires.
				if (Event.current.type == EventType.Layout)
				{
					this.sessionService = Services.GetService<ISessionService>();
				}
			}
			GUILayout.EndVertical();
		}

		static void DrawSessionUserHeader()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Net ID", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[0]));
			GUILayout.Label("Role", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[1]));
			GUILayout.EndHorizontal();
		}

		static void DrawSessionUser(Member sessionUser, ILobbyController lobby)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(sessionUser.NetworkIdentifier.ToString(), GUILayout.Width(ColumnsLength[0]));
			if(lobby != null)
            {
				// Only the member whose identifier matches the owner's gets a plain label; every
				// other row gets a clickable button in the same column.
				if (lobby.GetLobbyOwner().NetworkIdentifier == sessionUser.NetworkIdentifier)
				{
					GUILayout.Label("Owner", GUILayout.Width(ColumnsLength[1]));
				}
                else if(GUILayout.Button("Owner", GUILayout.Width(ColumnsLength[1])))
                {
					lobby.SetLobbyOwner(sessionUser.NetworkIdentifier);
                }
            }
			GUILayout.EndHorizontal();
		}
	}
}
