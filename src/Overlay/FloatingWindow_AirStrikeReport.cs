/*
 * A debug overlay window that lists every air strike report from the air strike report snapshot
 * inside a scroll view. For each report, it prints the strike guid and each recorded action along
 * with that action's printed details. Then, if the presentation's air strike report controller
 * exists, it looks the strike up there to show its current presentation state, or notes that the
 * strike is missing. The list is rebuilt from the snapshot on each GUI event.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_AirStrikeReport : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Kept across events, because BeginScrollView returns the position after any user
        /// scrolling.
        /// </summary>
        private Vector2 scrollPosition;

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            // Resets the tint and background to white before drawing, so the window draws in its
            // base colours.
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
            this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.MinHeight(400));
            // Both the snapshot and its presentation data must exist before the reports can be
            // counted and indexed.
            if (Interop.Snapshots.AirStrikeReportSnapshot != null && Interop.Snapshots.AirStrikeReportSnapshot.PresentationData != null)
            {
                for (int i = 0; i < Interop.Snapshots.AirStrikeReportSnapshot.PresentationData.AirStrikeReportCount; i++)
                {
                    AirStrikeReport airStrikeReport = Interop.Snapshots.AirStrikeReportSnapshot.PresentationData[i];
                    this.DrawAirStrikeReport(airStrikeReport);
                    GUILayout.Space(10);
                }
            }
            else
            {
                GUILayout.Label("Waiting for the presentation cursor controller to be started...");
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }

        private void DrawAirStrikeReport(AirStrikeReport airStrikeReport)
        {
            GUILayout.Label("AirStrike " + airStrikeReport.AirStrikeGuid, "PopupWindow.MonospacedLabel");
            for (int i = 0; i < airStrikeReport.AirStrikeActionCount; i++)
            {
                AirStrikeReportAction action = airStrikeReport[i];
                // The two-space prefix indents each action under its strike. DrawAction adds two
                // more spaces to the detail line, giving four.
                this.DrawAction(action, "  ");
            }
            GUILayout.Space(10);
            // Without a controller, the report is shown with no presentation line.
            if (Presentation.Presentation.PresentationAirStrikeReportController == null) { return; }
            // A report can outlive its presentation counterpart, so a failed lookup shows a notice
            // instead of the state.
            if (Presentation.Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeReport.AirStrikeGuid, out Presentation.PresentationAirStrike airStrike) == false)
            {
                GUILayout.Label("AirStrike does not exist in the presentation", "PopupWindow.MonospacedLabel");
                return;
            }
            GUILayout.Label("AirStrike " + airStrike.AirStrikeGuid + " (" + airStrike.CurrentAirStrikeState.ToString() + ")", "PopupWindow.MonospacedLabel");

        }

        private void DrawAction(AirStrikeReportAction action, string space)
        {
            GUILayout.Label(space + "AirStrike action " + action.Type.ToString() + " (Empire=" + action.EmpireIndex.ToString() + "," + " MainEntity=" + action.MainEntityGUID + ")");
            GUILayout.Label(space + "  " + action.Print());
        }
    }
}
