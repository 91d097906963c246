/*
 * Debug window for atmosphere pollution. It looks up the runtime service on a layout event, then
 * runs a chain of readiness checks: runtime present and loaded, a state machine state that is
 * exactly RuntimeState_InGame, presentation started, window visible, pollution snapshot present
 * and enabled. It shows a label and stops at the first check that fails. Once ready it shows the
 * pollution definition, buttons that post editor orders to add or remove fixed amounts of
 * atmosphere pollution for the local empire, the global stock, net, level and top polluter, and
 * each major empire's stock and net from the game snapshot.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Snapshots = Cyrotor.Mercury.Interop.Snapshots;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Pollution : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Null until a layout-time lookup finds the service; once set, it is kept for later draws.
        /// </summary>
        private IRuntimeService runtimeService;

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            base.OnDrawWindowClientArea(instanceId);

            GUILayout.BeginVertical("Widget.ClientArea", new[] { GUILayout.ExpandWidth(true) });

            this.Draw();

            GUILayout.EndVertical();
        }

        private void Draw()
        {
            if (this.runtimeService == null)
            {
                GUILayout.Label("Waiting for the runtime service...");
                // The lookup is made only in the Layout pass, so the controls drawn stay the same
                // between that pass and the Repaint of the same frame.
                if (UnityEngine.Event.current.type == EventType.Layout)
                {
                    this.runtimeService = Cyrotor.Framework.Services.GetService<IRuntimeService>();
                }

                return;
            }

            if (this.runtimeService.Runtime == null)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }

            if (!this.runtimeService.Runtime.HasBeenLoaded)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }

            if (this.runtimeService.Runtime.FiniteStateMachine.CurrentState == null)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }

            // The exact type is compared, so a state derived from RuntimeState_InGame would still
            // show the waiting label.
            if (this.runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                GUILayout.Label("Waiting for the runtime state...");
                return;
            }

            if (!Presentation.Presentation.HasBeenStarted)
            {
                GUILayout.Label("Waiting for the presentation...");
                return;
            }

            // Checked after the waiting labels, so a hidden window can still draw them but never
            // reads snapshot data.
            if (!this.IsVisible)
            {
                return;
            }

            if (Snapshots.PollutionSnapshot == null || !Snapshots.PollutionSnapshot.Enabled)
            {
                GUILayout.Label("PollutionSnapshot is not started.");
                return;
            }

            var pollutionSnapshotData = Snapshots.PollutionSnapshot.PresentationData;

            GUILayout.Label($"PollutionDefinition {pollutionSnapshotData.PollutionDefinitionName}.");

            GUILayout.BeginHorizontal();

            // Each button posts one order with a fixed Delta, sent with the local empire's index
            // as the second argument.
            if (GUILayout.Button("-1000"))
            {
                SandboxManager.PostOrder(new EditorOrderAddOrRemoveAtmospherePollution()
                {
                    Delta = -1000
                }, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            if (GUILayout.Button("-100"))
            {
                SandboxManager.PostOrder(new EditorOrderAddOrRemoveAtmospherePollution()
                {
                    Delta = -100
                }, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            if (GUILayout.Button("+100"))
            {
                SandboxManager.PostOrder(new EditorOrderAddOrRemoveAtmospherePollution()
                {
                    Delta = +100
                }, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            if (GUILayout.Button("+1000"))
            {
                SandboxManager.PostOrder(new EditorOrderAddOrRemoveAtmospherePollution()
                {
                    Delta = +1000
                }, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            GUILayout.EndHorizontal();

            // A "+" is added only for positive net; negatives carry their own minus and zero gets
            // no sign. For example, 25 gives "(+25)", -10 gives "(-10)" and 0 gives "(0)".
            GUILayout.Label($"Atmosphere pollution {pollutionSnapshotData.AtmospherePollutionStock} ({(pollutionSnapshotData.AtmospherePollutionNet > 0 ? "+" : string.Empty)}{pollutionSnapshotData.AtmospherePollutionNet}).");

            GUILayout.Label($"Atmosphere pollution level {pollutionSnapshotData.AtmospherePollutionLevel}");

            GUILayout.Label($"Top polluter {pollutionSnapshotData.TopPolluterIndex}.");

            // Empire details

            GUILayout.Space(20);
            GUILayout.Label("Empires");

            GUILayout.BeginVertical();

            var gameSnapshotData = Snapshots.GameSnapshot.PresentationData;
            // Only the first NumberOfMajorEmpires entries of EmpireInfo are listed; each is read
            // by ref rather than copied.
            for (int empireIndex = 0; empireIndex < gameSnapshotData.NumberOfMajorEmpires; empireIndex++)
            {
                ref EmpireInfo empireInfo = ref gameSnapshotData.EmpireInfo[empireIndex];

                GUILayout.Label($"Empire {empireIndex}, Pollution {empireInfo.PollutionStock} ({(empireInfo.PollutionNet > 0 ? "+" : string.Empty)}{empireInfo.PollutionNet})");
            }

            GUILayout.EndVertical();
        }
    }
}
