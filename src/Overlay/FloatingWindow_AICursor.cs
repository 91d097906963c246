/*
 * A debug overlay window that shows which entity the presentation's current cursor points at.
 * OnDrawWindowClientArea checks, from outermost to innermost, the runtime service, a loaded
 * runtime, a current state that is exactly RuntimeState_InGame and a started presentation, and
 * prints a waiting label at the first check that fails. While the runtime service is missing, it
 * also fetches the service from the service locator. Once every check passes, it calls
 * OnDrawAICursorWindow. That method matches the cursor's type, labels the entity with its empire
 * and battle, and offers a button that opens the entity's raw data in a browser.
 */
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.Mercury.Interop.AI.Entities;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_AICursor : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Cached after the first successful lookup. While it is null, the window shows only the
        /// waiting label.
        /// </summary>
        protected IRuntimeService RuntimeService { get; private set; }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
            if (this.RuntimeService != null)
            {
                if (this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.HasBeenLoaded)
                {
                    if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState != null)
                    {
                        // This compares exact types, so a subclass of RuntimeState_InGame does not
                        // count as being in game.
                        if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
                        {
                            if (Presentation.Presentation.HasBeenStarted)
                            {
                                this.OnDrawAICursorWindow();
                            }
                            else
                            {
                                GUILayout.Label("Waiting for the presentation...");
                            }
                        }
                        else
                        {
                            GUILayout.Label("Waiting for the runtime state...");
                        }
                    }
                    else
                    {
                        // The runtime is loaded, but its state machine has no current state yet.
                        // This case reuses the same text as the not-loaded case below.
                        GUILayout.Label("Waiting for the runtime...");
                    }
                }
                else
                {
                    GUILayout.Label("Waiting for the runtime...");
                }
            }
            else
            {
                GUILayout.Label("Waiting for the runtime service...");
                // The lookup runs only on Layout events, so it is tried once per GUI event cycle
                // rather than again on every repaint or input event.
                if (Event.current.type == EventType.Layout)
                {
                    this.RuntimeService = Services.GetService<IRuntimeService>();
                }
            }
            GUILayout.EndVertical();
        }

        private void OnDrawAICursorWindow()
        {
            GUILayout.BeginHorizontal();
            // Zero means that no entity is selected. Each matched cursor branch below overwrites
            // it, and the Raw data button is offered only when the value is above zero.
            ulong entityId = 0;
            Presentation.Cursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
            // The type tests run in this order and the first match wins, so a cursor that matches
            // several of them is labelled by the earliest.
            if (cursor is BattleUnitCursor battleUnitCursor)
            {
                entityId = battleUnitCursor.BattleUnitGuid;
                GUILayout.Label("Battle unit " + entityId + " from Empire " + battleUnitCursor.BattleUnit.EmpireIndex + " in Battle " + battleUnitCursor.BattleGuid);
            }
            else if (cursor is BattleReportParticipantCursor participantCursor)
            {
                entityId = participantCursor.ParticipantGuid;
                GUILayout.Label("Participant " + entityId + " from Empire " + participantCursor.BattleParticipant.EmpireIndex + " in Battle " + participantCursor.BattleGuid);
            }
            else if (cursor is BattleReportCursor battleCursor)
            {
                // A non-negative SiegeInfoIndex marks a battle that belongs to a siege. The index
                // selects the siege's record in the game snapshot, and the siege guid, not the
                // battle guid, becomes the entity id.
                if (battleCursor.Battle.SiegeInfoIndex >= 0)
                {
                    // This is bound by reference to the array element, so the siege fields below
                    // are read in place.
                    ref Interop.SiegeInfo siegeInfo = ref Interop.Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[battleCursor.Battle.SiegeInfoIndex];
                    entityId = siegeInfo.SiegeGuid;
                    GUILayout.Label("Siege " + entityId + " on " + siegeInfo.SettlementEntityName + " (Settlement " + siegeInfo.SettlementGuid + "), Battle " + battleCursor.BattleGuid);
                }
                else
                {
                    entityId = battleCursor.BattleGuid;
                    GUILayout.Label("Battle " + entityId);
                }
            }
            else if (cursor is ArmyCursor armyCursor)
            {
                entityId = armyCursor.EntityGUID;
                // If the army is absent from the AI repository, its id is still shown and the Raw
                // data button stays available.
                if (AIEntityRepository.Instance.TryGetEntity(entityId, out Army army))
                {
                    GUILayout.Label("Army " + entityId + " from Empire " + army.EmpireIndex);
                }
                else
                {
                    GUILayout.Label("Army " + entityId + " (not found in repository)");
                }
            }
            else if (cursor is SettlementCursor settlementCursor)
            {
                entityId = settlementCursor.SettlementGUID;
                if (AIEntityRepository.Instance.TryGetEntity(entityId, out Settlement settlement))
                {
                    // A settlement can be in the repository with no Empire yet; the label reports
                    // that case as post-sync not executed.
                    if (settlement.Empire != null)
                    {
                        GUILayout.Label("Settlement " + entityId + " from Empire " + settlement.Empire.EmpireIndex);
                    }
                    else
                    {
                        GUILayout.Label("Settlement " + entityId + " (post-sync not executed)");
                    }
                }
                else
                {
                    GUILayout.Label("Settlement " + entityId + " (not found in repository)");
                }
            }
            else
            {
                GUILayout.Label("No entity selected");
            }

            // Pushes the button to the right-hand end of the row.
            GUILayout.FlexibleSpace();
            // Because of short-circuiting, the button is not even created when no entity is
            // selected.
            if (entityId > 0 && GUILayout.Button("Raw data"))
            {
                // The entity id fills the final path segment of the API request, so an id of 42
                // ends the path in entities/42.
                Application.OpenURL(string.Format("http://localhost:1477/api/entities/{0}", entityId));
            }
            GUILayout.EndHorizontal();
        }
    }
}
