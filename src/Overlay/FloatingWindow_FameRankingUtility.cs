/*
 * Provides a debug window that lists each major empire's fame and lets a tester add fame to it.
 * Drawing waits, one check at a time, for the runtime service, a loaded runtime, an in-game state
 * machine and a started presentation, and shows what it is waiting for. While visible, it reads
 * the presentation game snapshot and draws one row per major empire with its fame stock, current
 * rank and base-line rank. The +5 and +50 buttons post an OrderForceGainFame order for that
 * empire's index.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay {
    public class FloatingWindow_FameRankingUtility : FloatingWindow, IPopupWindowWithAdjustableWindowHeight {
        #region Properties

        private byte currentEmpireIndex = 255;
        private Vector2 scrollPosition;

        #endregion

        #region Fields

        private IRuntimeService runtimeService;

        #endregion

        #region Public methods

        protected override void OnDrawWindowClientArea(int instanceId) {
            base.OnDrawWindowClientArea(instanceId);
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

            // The service is requested only in the Layout event so that the controls stay the same
            // across the events of one frame; the label shows until the next frame.
            if (runtimeService == null) {
                GUILayout.Label("Waiting for the runtime service...");
                if (Event.current.type == EventType.Layout) {
                    runtimeService = Framework.Services.GetService<IRuntimeService>();
                }

                GUILayout.EndVertical();
                return;
            }

            if (runtimeService.Runtime == null || !runtimeService.Runtime.HasBeenLoaded) {
                GUILayout.Label("Waiting for the runtime...");
                GUILayout.EndVertical();
                return;
            }

            if (runtimeService.Runtime.FiniteStateMachine.CurrentState == null) {
                GUILayout.Label("Waiting for the runtime...");
                GUILayout.EndVertical();
                return;
            }

            // An exact type match is required, so a subclass of RuntimeState_InGame keeps the
            // window waiting.
            if (runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame)) {
                GUILayout.Label("Waiting for the runtime state...");
                GUILayout.EndVertical();
                return;
            }

            if (!Mercury.Presentation.Presentation.HasBeenStarted) {
                GUILayout.Label("Waiting for the presentation...");
                GUILayout.EndVertical();
                return;
            }

            // When hidden, the window still balances its open vertical group before leaving.
            if (!IsVisible) {
                GUILayout.EndVertical();
                return;
            }

            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            int numMajorEmpires = presentationData.NumberOfMajorEmpires;

            GUILayout.BeginVertical();
            // Rows cover indices 0 to NumberOfMajorEmpires - 1, so EmpireInfo entries past that
            // count are not listed.
            for (int i = 0; i < numMajorEmpires; i++) {
                var empireInfo = presentationData.EmpireInfo[i];
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Empire {0} - Fame {1}, Current rank {2}, base line {3}", i, empireInfo.FameStock, empireInfo.CurrentFameRank, empireInfo.BaseLineFameRank));
                
                if (GUILayout.Button("+5"))
                {
                    // The second argument is the loop index i, so the order is posted for the
                    // empire shown on this row.
                    SandboxManager.PostOrder(new OrderForceGainFame() { Gain = 5 }, i);
                }
                
                if (GUILayout.Button("+50"))
                {
                    SandboxManager.PostOrder(new OrderForceGainFame() { Gain = 50 }, i);
                }
                
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();

            GUILayout.EndVertical();
        }

        #endregion
    }
}
