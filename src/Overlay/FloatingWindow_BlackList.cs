/*
 * Shows the current session's members with Block or Unblock buttons, followed by the entries of
 * the digital distribution service's blacklist, each with an Unblock button. The draw method reads
 * two services cached in fields. Both are fetched again at the end of every Layout event, so the
 * first frame shows the waiting messages and the lists fill in on later frames. The static row
 * helpers look the services up on their own and call Add and Remove on the service's BlackList
 * directly.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    /// <summary>
    /// The floating window to display debug information on players in the session.
    /// </summary>
    public class FloatingWindow_BlackList : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        #region Private members

        /// <summary>
        /// The session service.
        /// </summary>
        ISessionService sessionService;

        /// <summary>
        /// The width of columns in the report window.
        /// </summary>
        private static readonly float[] ColumnsLength = new float[] { 150, 70 };

        /// <summary>
        /// The digital distribution service.
        /// </summary>
        IDigitalDistributionService digitalDistributionService;
        #endregion

        #region FloatingWindow

        /// <summary>
        /// Called when to draw GUI of this window.
        /// </summary>
        /// <param name="instanceId">The instance ID of this window.</param>
        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowClientArea, GUILayout.ExpandWidth(true));
            {
                if (this.sessionService != null)
                {
                    if (this.sessionService.Session != null)
                    {
                        if (this.sessionService.Session.Lobby != null)
                        {
                            // The lobby type line appears only when a lobby exists; members are
                            // listed either way.
                            GUILayout.Label("LobbyType: " + this.sessionService.Session.Lobby.LobbyType);
                        }

                        DrawSessionUserHeader();

                        // Each member row gets a button only when the session has a lobby; without
                        // one the row shows just the network identifier.
                        foreach (Member sessionUser in this.sessionService.Session.Members)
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
                }
                GUILayout.Label("Blocked list : ");
                {
                    // Blocked entries reuse the session header, so their identifier and button use
                    // the same two column widths.
                    DrawSessionUserHeader();
                    if (this.digitalDistributionService != null)
                    {
                        foreach (UserCredentials blockedUser in this.digitalDistributionService.BlackList.Enumerate())
                        {
                            DrawBlockedUser(blockedUser);
                        }
                    }
                    else
                    {
                        GUILayout.Label("Waiting for the cross platform service...");
                    }
                }
            }
            GUILayout.EndVertical();

            // Fetching only in Layout, after EndVertical, keeps the set of controls unchanged
            // between the Layout and Repaint passes of a frame.
            if (Event.current.type == EventType.Layout)
            {
                this.sessionService = Services.GetService<ISessionService>();
                this.digitalDistributionService = Services.GetService<IDigitalDistributionService>();
            }
        }

        /// <summary>
        /// Draws the session user header.
        /// </summary>
        private static void DrawSessionUserHeader()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Net ID", FloatingWindowManager.Styles.FloatingWindowToolbar, GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[0]));
            GUILayout.Label("Action", FloatingWindowManager.Styles.FloatingWindowToolbar, GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[1]));
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws a session user player.
        /// </summary>
        private static void DrawSessionUser(Member sessionUser, Cyrotor.Framework.Matchmaking.ILobbyController lobby)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(sessionUser.NetworkIdentifier.ToString(), GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[0]));
            // Without a lobby the row ends after the identifier label.
            if (lobby != null)
            {
                IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();
                // EndHorizontal before the early return keeps the horizontal group balanced.
                if (digitalDistributionService == null)
                {
                    GUILayout.EndHorizontal();
                    return;
                }
                // The button depends on the member's credentials: Block when they are not in the
                // blacklist, Unblock when they are.
                if (!digitalDistributionService.BlackList.Contains(sessionUser.UserCredentials))
                {
                    if (GUILayout.Button("Block", GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[1])))
                    {
                        ISessionService sessionService = Services.GetService<ISessionService>();
                        // The block is applied only if a session still exists at click time.
                        if (sessionService != null && (sessionService.Session != null))
                        {
                            digitalDistributionService.BlackList.Add(sessionUser.UserCredentials);
                        }
                    }
                }
                else
                {
                    if (GUILayout.Button("Unblock", GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[1])))
                    {
                        digitalDistributionService.BlackList.Remove(sessionUser.UserCredentials);
                    }
                }
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws blocked user player.
        /// </summary>
        /// <param name="userCredentials">The credentials of the blocked user.</param>
        private static void DrawBlockedUser(UserCredentials userCredentials)
        {
            GUILayout.BeginHorizontal();
            // Blocked rows show the UserIdentifier from the credentials rather than a network
            // identifier.
            GUILayout.Label(userCredentials.UserIdentifier.ToString(), GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[0]));

            // Removes these credentials from the blacklist of the service looked up at click time.
            if (GUILayout.Button("Unblock", GUILayout.Width(FloatingWindow_BlackList.ColumnsLength[1])))
            {
                IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();
                digitalDistributionService.BlackList.Remove(userCredentials);
            }
            GUILayout.EndHorizontal();
        }
        #endregion
    }
}
