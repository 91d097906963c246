/*
 * Draws a debug overlay window that shows audio scale groups as a table with their bracket, name,
 * heuristic score and entity count. A per-row toggle expands the full heuristic text for that
 * group. The service is fetched as IAudioScaleService and cast to IAudioScaleDebug, and the window
 * keeps waiting while that cast gives null. A toolbar toggle turns the service's 3D group feedback
 * on or off.
 */
#region Using Directives

using Cyrotor.AI.Heuristics;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.UI;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Interop;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.Overlay
{

    public class FloatingWindow_AudioScale : FloatingWindow
    {
        /// <summary>
        /// Column order is toggle, bracket, name, score, entities. The name column stretches
        /// instead, so its -1 entry is never read. The header and rows share these widths, which
        /// keeps the columns aligned.
        /// </summary>
        private static readonly float[] ColumnsWidth = { 16f, 50f, -1f, 50f, 50f };

        /// <summary>
        /// Unity converts the Vector3 to a Vector2 implicitly.
        /// </summary>
        private Vector2 scrollPosition = Vector3.zero;

        private IAudioScaleDebug audioScaleDebug;

        /// <summary>
        /// The window's own record of the feedback state. It starts false and is never read back
        /// from the service.
        /// </summary>
        private bool showGroups3DFeedback = false;

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

            if (this.audioScaleDebug != null)
            {
                GUILayout.BeginHorizontal("PopupWindow.Toolbar");
                bool originalShowGroups3DFeedback = this.showGroups3DFeedback;
                this.showGroups3DFeedback = GUILayout.Toggle(this.showGroups3DFeedback, "Show groups 3D feedback");
                // The service is called only on the frame the toggle changes, not on every draw.
                if (this.showGroups3DFeedback != originalShowGroups3DFeedback)
                {
                    this.audioScaleDebug.ShowAudioScaleGroups3DFeedback(this.showGroups3DFeedback);
                }
                GUILayout.EndHorizontal();

                this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition);

                DrawAudioScaleGroupHeader();

                for (int i = 0; i < this.audioScaleDebug.ReadOnlyAudioScaleGroups.Count; i++)
                {
                    DrawAudioScaleGroup(this.audioScaleDebug.ReadOnlyAudioScaleGroups[i]);
                }

                GUILayout.EndScrollView();
            }
            else
            {
                GUILayout.Label("Waiting for the audio options service...");
                if (Event.current.type == EventType.Repaint)
                {
                    // The `as` cast gives null when the service lacks the debug interface, and the
                    // lookup is then retried on every repaint.
                    this.audioScaleDebug = Services.GetService<IAudioScaleService>() as IAudioScaleDebug;
                }
            }

            GUILayout.EndVertical();
        }

        private void DrawAudioScaleGroupHeader()
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(string.Empty, GUILayout.Width(ColumnsWidth[0]));
                GUILayout.Label("Bracket", GUILayout.Width(ColumnsWidth[1]));
                GUILayout.Label("Name", GUILayout.ExpandWidth(true));
                GUILayout.Label("Score", GUILayout.Width(ColumnsWidth[3]));
                GUILayout.Label("Entities", GUILayout.Width(ColumnsWidth[4]));
            }
            GUILayout.EndHorizontal();
        }

        private void DrawAudioScaleGroup(AudioScaleGroup audioScaleGroup)
        {
            GUILayout.BeginHorizontal();
            {
                // The expanded state is stored on the group object, not in the window.
                audioScaleGroup.ToggleInDebugWindow = GUILayout.Toggle(audioScaleGroup.ToggleInDebugWindow, string.Empty, GUILayout.Width(ColumnsWidth[0]));
                GUILayout.Label(audioScaleGroup.Bracket.ToString(), GUILayout.Width(ColumnsWidth[1]));
                GUILayout.Label(audioScaleGroup.Name, GUILayout.ExpandWidth(true));
                HeuristicFloat heuristicFloat = audioScaleGroup.AudioScoreHeuristic;
                // Three decimals, so a score of 0.5 shows as "0.500".
                GUILayout.Label(heuristicFloat.Value.ToString("0.000"), GUILayout.Width(ColumnsWidth[3]));
                GUILayout.Label(audioScaleGroup.NumberOfAudioEntities.ToString(), GUILayout.Width(ColumnsWidth[4]));
            }
            GUILayout.EndHorizontal();

            if (audioScaleGroup.ToggleInDebugWindow)
            {
                GUILayout.BeginHorizontal();
                {
                    // Indents the detail line by 16 + 50 + 12 = 78 pixels, which moves it past the
                    // toggle and bracket columns.
                    GUILayout.Space(ColumnsWidth[0] + ColumnsWidth[1] + 12f);
                    HeuristicFloat heuristicFloat = audioScaleGroup.AudioScoreHeuristic;
                    GUILayout.Label("Heuristic: " + heuristicFloat.ToString());
                }
                GUILayout.EndHorizontal();
            }
        }
    }
}
