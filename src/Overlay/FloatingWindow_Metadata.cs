/*
 * Shows the current session's metadata as a scrolling list of key and value pairs, once the
 * session service has been found and a session exists.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Metadata : FloatingWindow
    {
        /// <summary>
        /// Kept across draws so the scroll view holds its offset between frames.
        /// </summary>
        private Vector2 scrollPosition;

        private ISessionService SessionService { get; set;}

        protected override void OnDrawWindowClientArea(int instanceId)
        {           
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
            if (this.SessionService == null)
            {
                GUILayout.Label("Waiting for the session service...");
                // Deferred to a Repaint event so the controls drawn stay the same between the
                // Layout and Repaint passes of one frame.
                if (Event.current.type == EventType.Repaint)
                {
                    this.SessionService = Services.GetService<ISessionService>();
                }
            }
            else
            {
                Cyrotor.Framework.Session.Session session = this.SessionService.Session;
                if (session == null)
                {
                    GUILayout.Label("Waiting for a session to be created...");
                }
                else
                {
                    scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                    foreach (Metadata metadata in session.Metadata)
                    {
                        DrawMetadataElement(metadata);
                    }
                    GUILayout.EndScrollView();
                }
            }
            // Every path reaches this call, matching the BeginVertical above.
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws one row with key and value in fixed 256-pixel columns, so the rows line up.
        /// </summary>
        private static void DrawMetadataElement(Metadata metadata)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(metadata.Key, GUILayout.Width(256));
            GUILayout.Label(metadata.Value, GUILayout.Width(256));
            GUILayout.EndHorizontal();
        }
    }
}
