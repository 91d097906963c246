/*
 * Draws a debug view of battle reports from the battle report snapshot: each report's
 * presentation-side battle state, its matching battle order entries and its simulation action
 * tree. OnDrawWindowClientArea reads the current cursor to decide whether to show every report or
 * only the selected one. It then calls DrawBattleReport for each report, which calls the recursive
 * DrawAction for each root action. Besides the scroll position, lastDump is the only state kept
 * between frames; it is filled when the dump button is clicked and set to null whenever a drawn
 * report cannot be matched to a presentation battle.
 */
using System;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    /// <summary>
    /// The floating window to display debug information on the battle report system.
    /// </summary>
    public class FloatingWindow_BattleReport : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        #region Private members
        
        /// <summary>
        /// Saved scroll position value of the list of battle reports.
        /// </summary>
        Vector2 scrollPosition;

        /// <summary>
        /// The last dump text made by using the dump presentation battle GUI button.
        /// </summary>
        StringBuilder lastDump;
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

            // Everything below sits inside this vertical group, which the EndVertical at the end
            // of the method closes in both branches.
            GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowClientArea, GUILayout.ExpandWidth(true));
            
            if (Snapshots.BattleReportSnapshot != null && Snapshots.BattleReportSnapshot.PresentationData != null)
            {
                // Fetch the selected battle GUID
                SimulationEntityGUID selectedBattleReportGuid = SimulationEntityGUID.Zero;
                // Zero means no battle is selected. It stays Zero when the cursor controller is
                // missing or the current cursor is not a BattleReportCursor, and then every report
                // is shown.
                if (Presentation.Presentation.PresentationCursorController != null)
                {
                    BattleReportCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
                    if (cursor != null)
                    {
                        if (selectedBattleReportGuid != SimulationEntityGUID.Zero && selectedBattleReportGuid != cursor.BattleGuid)
                        {
                            // Reset the last dump
                            this.lastDump = null;
                        }
                        selectedBattleReportGuid = cursor.BattleGuid;
                    }
                }
                
                // Battle count
                int battleCount = Snapshots.BattleReportSnapshot.PresentationData.BattleReportCount;
                // With no selection the label reads like "Battle count: 3 (None selected)"; with a
                // selection the GUID follows a '#'.
                GUILayout.Label("Battle count: " + battleCount + " (" + (selectedBattleReportGuid == SimulationEntityGUID.Zero ? "None" : "#" + selectedBattleReportGuid) +" selected)",
                    FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);

                // Battle list
                this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.MinHeight(400));
                {
                    // Reports are read by index from the presentation data, and null entries are
                    // skipped.
                    for (int battleReportIndex = 0; battleReportIndex < battleCount; battleReportIndex++)
                    {
                        BattleReport battleReport = Snapshots.BattleReportSnapshot.PresentationData[battleReportIndex];
                        if (battleReport != null)
                        {
                            // Zero shows all reports; otherwise only the report whose BattleGuid
                            // equals the cursor's is drawn, so with three reports and one
                            // selected, a single report appears.
                            if (selectedBattleReportGuid == SimulationEntityGUID.Zero || selectedBattleReportGuid == battleReport.BattleGuid)
                            {
                                this.DrawBattleReport(battleReport);
                                GUILayout.Space(10);
                            }
                        }
                    }
                }
                // Closes the scroll view opened above, so the 400-pixel minimum height applies to
                // the list only and not to the count label.
                GUILayout.EndScrollView();
                GUILayout.Space(10);
            }
            else
            {
                // Reached when the snapshot or its presentation data is null.
                GUILayout.Label("Waiting for the presentation cursor controller to be started...");
            }
            GUILayout.EndVertical();
        }
        
        /// <summary>
        /// Draws a battle report.
        /// </summary>
        /// <param name="battleReport">The battle report to draw.</param>
        void DrawBattleReport(BattleReport battleReport)
        {
            // ok turns false when the presentation side cannot supply a battle. The presentation
            // block is then skipped, but the order info and simulation action tree below are still
            // drawn from the snapshot alone.
            bool ok = true;
            PresentationBattle presentationBattle = null;
            if (Presentation.Presentation.PresentationBattleReportController == null)
            {
                GUILayout.Label("PresentationBattleReportController not ready", FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
                ok = false;
                // One lastDump field serves every drawn report, so a report that fails here also
                // drops a dump taken from another report.
                this.lastDump = null;
            }
            else if (!Presentation.Presentation.PresentationBattleReportController.TryGetBattle(battleReport.BattleGuid, out presentationBattle))
            {
                GUILayout.Label("Battle does not exist in the presentation", FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
                ok = false;
                this.lastDump = null;
            }

            if (ok)
            {
                GUILayout.BeginHorizontal(GUILayout.Width(this.Width - 60));
                GUILayout.Label(
                    "PresentationBattle " + presentationBattle.BattleGuid +
                    " (" + presentationBattle.CurrentBattleState + ")",
                    FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle
                );
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Locate", FloatingWindowManager.Styles.FloatingWindowToolbarButton, GUILayout.Width(60)))
                {
                    PresentationCameraController presentationCameraController = Presentation.Presentation.PresentationCameraController;
                    // Locate centers the presentation camera on the attacker's hex position.
                    HexCoords2 battlePosition =  presentationBattle.AttackerPosition;
                    presentationCameraController.CenterCameraAt(battlePosition);
                }
                GUILayout.EndHorizontal();
                
                // Delta time info
                GUILayout.Label("DeltaTime " + presentationBattle.DeltaTime, FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
                
                // Current action index
                {
                    GUILayout.BeginHorizontal(GUILayout.Width(this.Width - 60));
                    {
                        // Status info
                        GUILayout.Label(
                            $"CurrentActionIndex {presentationBattle.CurrentActionIndex}/{presentationBattle.BattleActionCount}",
                            FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle
                        );
                        GUILayout.FlexibleSpace();
                        
                        // Debug button for actual blockers
                        if (GUILayout.Button("Dump Waiting Action", FloatingWindowManager.Styles.FloatingWindowToolbarButton, GUILayout.Width(125)))
                        {
                            // The builder is created on first use and cleared on later clicks, so
                            // each click replaces the previous dump instead of adding to it.
                            if (this.lastDump == null)
                            {
                                this.lastDump = new StringBuilder();
                            }
                            else
                            {
                                this.lastDump.Clear();
                            }
                            
                            this.lastDump.AppendFormat("IsWaitingForActionEnd :\n");
                            // Both checks write their own details into the builder. The fallback
                            // line is appended when IsActionInProgress returns false, and when
                            // IsContenderRoundFinished returns true.
                            if (!presentationBattle.IsActionInProgress(this.lastDump))
                            {
                                this.lastDump.Append(" - no action are blocking.\n");
                            }
                            
                            this.lastDump.AppendFormat("IsContenderRoundFinished :\n");
                            if (presentationBattle.IsContenderRoundFinished(this.lastDump))
                            {
                                this.lastDump.Append(" - no action are blocking.\n");
                            }
                        }
                        GUILayout.EndHorizontal();
                    }
                    
                    // After a click the dump stays on screen every frame until a failed lookup
                    // above sets it to null.
                    if (this.lastDump != null)
                    {
                        GUILayout.Label($"LastDump {this.lastDump}", FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
                    }
                }
            }

            {
                // BattleOrderInfo count
                int battleOrderInfoCount = Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Length;

                // Scans the whole order info array for each drawn report and lists only entries
                // with a positive PoolAllocationIndex whose BattleGUID matches this report.
                for (int battleOrderInfoIndex = 0; battleOrderInfoIndex < battleOrderInfoCount; battleOrderInfoIndex++)
                {
                    // ref binds directly to the array element held in Data.
                    ref BattleOrderInfo battleOrderInfo = ref Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleOrderInfoIndex];
                    if (battleOrderInfo.PoolAllocationIndex > 0 && battleOrderInfo.BattleGUID == battleReport.BattleGuid)
                    {
                        // Battle order info
                        GUILayout.Label(
                                $"BattleOrderInfo[{battleOrderInfoIndex}] #{battleOrderInfo.InitiatorGUID}, {battleOrderInfo.BattleOrderType}, {battleOrderInfo.BattleOrderStatus} ",
                                FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
                    }
                }
            }

            GUILayout.Space(5);

            // Simulation battle info
            GUILayout.Label("Battle " + battleReport.BattleGuid + " (" + battleReport.SimulationBattleState + ")", FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
            
            // Action tree for the root
            for (int actionIndex = 0; actionIndex < battleReport.BattleActionCount; actionIndex++)
            {
                BattleReportAction action = battleReport.BattleActions[actionIndex];
                // Root actions start with two spaces of padding, and DrawAction adds two more for
                // each level.
                this.DrawAction(action, "  ");
            }
        }

        /// <summary>
        /// Draws a battle action and all its children
        /// This is a recursive function.
        /// </summary>
        /// <param name="action">The action to draw.</param>
        /// <param name="space">The left padding to display.</param>
        void DrawAction(BattleReportAction action, string space)
        {
            GUILayout.Label(
                space + "Battle action " + action.Type + " (Empire=" + action.EmpireIndex + "," +
                " Unit=" + action.EntityGUID + ")",
                FloatingWindowManager.Styles.FloatingWindowMonospacedLabelStyle);
            // With two spaces per level, a root drawn with "  " shows its children at four spaces
            // and its grandchildren at six.
            space += "  ";
            for (int childIndex = 0; childIndex < action.ChildrenCount; childIndex++)
            {
                // Recursion depth equals the depth of the action tree.
                this.DrawAction(action.Children[childIndex], space);
            }
        }
        #endregion
    }
}
