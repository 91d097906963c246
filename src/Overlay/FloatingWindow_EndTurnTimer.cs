/*
 * Provides an in-game debug window with two tabs for the turn timer and the battle timers. Each
 * draw first waits until the runtime service exists, the runtime has loaded and its state machine
 * is exactly in the in-game state. The turn tab shows the live countdown when a turn timer is
 * active, and otherwise offers a timer type and durations that Apply posts as game-option orders.
 * The battle tab posts five battle-timer options and lists the countdown of each active battle
 * report. Every number is edited through a paired text field and int so that half-typed input
 * never overwrites the last valid value.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Services = Cyrotor.Framework.Services;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_EndTurnTimer : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        #region Fields
        
        /// <summary>
        /// Selected tab: 0 draws the turn timer tab and 1 the battle timer tab, matching the order
        /// of FloatingWindowTab.
        /// </summary>
        private int tabIndex;
        private int turnTypeIndex;
        private static readonly string[] FloatingWindowTab = new string[2] {"TurnTimer", "BattleTimer"};
        /// <summary>
        /// These labels are passed to Enum.Parse as TurnTimerTypes member names, so each entry must
        /// spell an existing member exactly or the parse throws.
        /// </summary>
        private static readonly string[] TimerTypeSelectionGrid = new string[3] {"None", "Timer", "LastPlayer"};

        /// <summary>
        /// Each int below has a string twin; the string is what the text field shows and keeps, and
        /// the int holds the last text that parsed.
        /// </summary>
        private int timerValue = 30;
        private int cityTimerValue = 30;
        private string timerValueString = "30";
        private string cityTimerValueString = "30";

        private int timerConfirmation = 20;
        private string timerConfirmationString = "20";

        private int timerDeployment = 20;
        private string timerDeploymentString = "20";

        private int timerContenderRound = 20;
        private string timerContenderRoundString = "20";

        private int deploymentAdditionalTimePerUnit = 2;
        private string deploymentAdditionalTimePerUnitString = "2";

        private int contenderRoundAdditionalTimePerUnit = 2;
        private string contenderRoundAdditionalTimePerUnitString = "2";

        /// <summary>
        /// Timer type that the turn tab's Apply sends; it changes only when a different grid button
        /// is picked.
        /// </summary>
        private TurnTimerTypes timerTypes;
        private IRuntimeService runtimeService;

        private DateTime startOfWindowTime;

        #endregion
        
        #region Public methods

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));

            // The service is fetched only during the Layout event, so the controls drawn in this
            // frame's later events stay the same as in the layout pass; the real content appears
            // from the next frame.
            if (runtimeService == null)
            {
                GUILayout.Label("Waiting for the runtime service...");
                if (Event.current.type == EventType.Layout)
                {
                    runtimeService = Services.GetService<IRuntimeService>();
                }

                GUILayout.EndVertical();
                return;
            }

            // The GetType comparison is exact, so a state that derives from RuntimeState_InGame
            // still counts as not ready.
            if (runtimeService.Runtime == null || !runtimeService.Runtime.HasBeenLoaded ||
                runtimeService.Runtime.FiniteStateMachine.CurrentState == null ||
                runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                GUILayout.Label("Waiting for the runtime...");
                GUILayout.EndVertical();
                return;
            }

            Draw_Runtime();

            GUILayout.EndVertical();
        }

        private void Draw_Runtime()
        {
            // Two columns put both tabs on a single row.
            var newTabIndex = GUILayout.SelectionGrid(this.tabIndex, FloatingWindowTab, 2, "PopupWindow.ToolbarButton", GUILayout.ExpandWidth(false));
            if (newTabIndex != this.tabIndex)
                this.tabIndex = newTabIndex;
            if(this.tabIndex == 0)
                Draw_TimerTurnTab();
            else if(this.tabIndex == 1)
                Draw_TimerBattleTab();
        }

        private void Draw_TimerTurnTab()
        {
            // An active timer makes the options read-only; they can only be edited while the
            // snapshot reports TurnTimerTypes.None.
            if (Snapshots.TurnTimerControllerSnapshot.PresentationData.TimerType != TurnTimerTypes.None)
            {
                GUILayout.Label(string.Format("Timer type : {0}", Snapshots.TurnTimerControllerSnapshot.PresentationData.TimerType));
                GUILayout.Label(string.Format("Timer total time : {0}", Snapshots.TurnTimerControllerSnapshot.PresentationData.TotalTimerTime));
                var currentTime = Snapshots.TurnTimerControllerSnapshot.PresentationData.Timer.ElapsedSeconds;
                // Remaining time is the total minus the elapsed seconds, e.g. a total of 30 with
                // 12 elapsed shows 18.
                GUILayout.Label(string.Format("Timer remaining time : {0}", Snapshots.TurnTimerControllerSnapshot.PresentationData.TotalTimerTime - currentTime));
            }
            else
            {
                // Four columns with three labels still puts them on one row; the returned index is
                // 0, 1 or 2.
                var newTurnTypeIndex = GUILayout.SelectionGrid(this.turnTypeIndex, TimerTypeSelectionGrid, 4, "PopupWindow.ToolbarButton", GUILayout.ExpandWidth(false));
                if (newTurnTypeIndex != turnTypeIndex)
                {
                    turnTypeIndex = newTurnTypeIndex;
                    timerTypes = (TurnTimerTypes)Enum.Parse(typeof(TurnTimerTypes), TimerTypeSelectionGrid[newTurnTypeIndex]);
                }
                
                MakeNumberFieldLabel(ref timerValueString, ref timerValue, "Timer :");
                MakeNumberFieldLabel(ref cityTimerValueString, ref cityTimerValue, "Timer City:");

                // Only the last successfully parsed values are sent, so text that does not parse
                // still posts the previous number.
                if (GUILayout.Button("Apply"))
                {
                    SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_TurnTimerType"), timerTypes.ToString()));
                    SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_TurnTimerTime"), timerValue.ToString()));
                    SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("TurnTimerTimePerCityOptionName"), cityTimerValue.ToString()));
                }
            }
        }

        private void Draw_TimerBattleTab()
        {
            var battleSnapshot = Snapshots.BattleReportSnapshot.PresentationData;

            MakeNumberFieldLabel(ref timerConfirmationString, ref timerConfirmation, "Confirmation :");
            MakeNumberFieldLabel(ref timerDeploymentString, ref timerDeployment, "Deployment :");
            MakeNumberFieldLabel(ref timerContenderRoundString, ref timerContenderRound, "ContenderRound :");
            MakeNumberFieldLabel(ref deploymentAdditionalTimePerUnitString, ref deploymentAdditionalTimePerUnit, "Additional time per unit deployment :");
            MakeNumberFieldLabel(ref contenderRoundAdditionalTimePerUnitString, ref contenderRoundAdditionalTimePerUnit, "Additional time per unit contender :");
            if (GUILayout.Button("Apply"))
            {
                SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_BattleTimerConfirmation"), timerConfirmation.ToString()));
                SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_BattleTimerDeployment"), timerDeployment.ToString()));
                SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_BattleTimerDeploymentTimePerUnit"), deploymentAdditionalTimePerUnit.ToString()));
                SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_BattleTimerContenderRound"), timerContenderRound.ToString()));
                SandboxManager.PostOrder(new OrderChangeGameOption(new StaticString("GameOption_BattleTimerContenderRoundTimePerUnit"), contenderRoundAdditionalTimePerUnit.ToString()));
            }

            // Reports in BattleState.None are skipped, so only battles under way get a block.
            for (var battleReportIndex = 0; battleReportIndex < battleSnapshot.BattleReportCount; battleReportIndex++)
            {
                var battleReport = battleSnapshot[battleReportIndex];
                if (battleReport.SimulationBattleState == BattleState.None)
                    continue;
                GUILayout.Space(5f);
                GUILayout.Label(string.Format("Battle : {0}", battleReport.BattleGuid));
                // Time stays 0 for any state other than the three timed ones, and a configured
                // time of 0 falls into the same "No timer" message.
                int time = 0;
                if (battleReport.SimulationBattleState == BattleState.Confirmation)
                    time = battleReport.ConfirmationTime;

                if (battleReport.SimulationBattleState == BattleState.BattleDeployment)
                    time = battleReport.DeploymentTime;

                if (battleReport.SimulationBattleState == BattleState.BattleContenderRound)
                    time = battleReport.ContenderRoundTime;

                if (time == 0)
                    GUILayout.Label(string.Format("No timer in this state : {0}", battleReport.SimulationBattleState));
                else
                    GUILayout.Label(string.Format("Total time: {0} ; Remaining time : {1}", time, time - battleReport.Timer.ElapsedSeconds));
                GUILayout.Space(5f);
            }
        }

        /// <summary>
        /// Draws a label and text field on one row. The raw text is written back on every call so
        /// the user can type freely, while value changes only when TryParse succeeds. Typing "3a"
        /// or clearing the field therefore keeps the previous number, e.g. 30.
        /// </summary>
        private void MakeNumberFieldLabel(ref string valueString, ref int value, string label)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            valueString = GUILayout.TextField(valueString, GUILayout.ExpandWidth(true));
            int parsedValue;
            if (int.TryParse(valueString, out parsedValue))
            {
                value = parsedValue;
            }
            GUILayout.EndHorizontal();
        }

        #endregion
    }
}
