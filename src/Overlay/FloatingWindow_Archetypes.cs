/*
 * Draws a debug overlay window for viewing and toggling the archetype and bias flags of each major
 * empire. OnDrawWindowClientArea shows a waiting message until a runtime service is found, the
 * runtime has loaded, the state machine is exactly in RuntimeState_InGame and the presentation has
 * started. Only then does OnDrawArchetypesWindow read the selected empire's flags from
 * Snapshots.Game and draw one button per Archetype and Bias value. A click computes the new flag
 * set and posts it to SandboxManager as an order for that empire. Between frames the window keeps
 * the found service, the selected grid position and the cached captions.
 */
#region Using Directives

using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.UI;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.Mercury.Interop.AI.Entities;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.UI;
using Cyrotor.Wwise.Audio;
using UnityEngine;
using Snapshots = Cyrotor.Mercury.Interop.AI.Snapshots;

#endregion

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Archetypes : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Starts null and is assigned during a repaint by the lookup below. The private setter
        /// means only this class sets it.
        /// </summary>
        protected IRuntimeService RuntimeService { get; private set; }

        protected override void OnDrawWindowClientArea(Int32 instanceId)
        {
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

            if (this.RuntimeService != null)
            {
                if (this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.HasBeenLoaded == true)
                {
                    if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState != null)
                    {
                        // The test compares exact types, so a state class derived from
                        // RuntimeState_InGame fails it and shows the waiting label.
                        if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
                        {
                            if (Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted == true)
                            {
                                this.OnDrawArchetypesWindow();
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
                // The lookup runs only during Repaint, so the Layout and Repaint passes of one
                // frame take the same branch and draw the same controls. The found service is
                // first used in the next frame's Layout pass.
                if (Event.current.type == EventType.Repaint)
                {
                    this.RuntimeService = Services.GetService<IRuntimeService>();
                }
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Holds a position in Snapshots.Game.MajorEmpires, not an EmpireIndex. It is also the
        /// value the selection grid reads and writes.
        /// </summary>
        private int selectedMajorEmpire = 0;
        /// <summary>
        /// Caches one caption per empire, holding that empire's EmpireIndex as text, so the strings
        /// are not rebuilt every frame.
        /// </summary>
        private string[] majorEmpires = null;

        private void OnDrawArchetypesWindow()
        {
            if (Snapshots.Game.MajorEmpires == null)
            {
                return;
            }

            int numberOfMajorEmpires = Snapshots.Game.MajorEmpires.Length;
            // The captions are rebuilt whenever the empire count changes, so the grid shows one
            // caption per current empire.
            if (this.majorEmpires == null || this.majorEmpires.Length != numberOfMajorEmpires)
            {
                // Array.Resize creates the array when it is null. Every caption is then rewritten.
                // For example, when the count goes from 3 to 4, all four captions are rebuilt from
                // the snapshot.
                Array.Resize(ref this.majorEmpires, numberOfMajorEmpires);

                for (int i = 0; i < numberOfMajorEmpires; i++)
                {
                    this.majorEmpires[i] = Snapshots.Game.MajorEmpires[i].EmpireIndex.ToString();
                }
            }

            // Clamps a selection left over from a longer list. If position 3 was selected and only
            // 3 empires remain, the selection falls back to position 0.
            if (this.selectedMajorEmpire >= numberOfMajorEmpires)
            {
                this.selectedMajorEmpire = 0;
            }

            GUILayout.BeginHorizontal();
            {
                GUILayout.Label( "Empire");
                GUILayout.FlexibleSpace();
                // Passing the empire count as the column count puts every caption on a single row.
                this.selectedMajorEmpire = GUILayout.SelectionGrid(this.selectedMajorEmpire, this.majorEmpires, numberOfMajorEmpires, "PopupWindow.ToolbarButton");
            }
            GUILayout.EndHorizontal();

            // All three values come from the same array entry. EmpireIndex, not the grid position,
            // is the value later used to address the order.
            int selectedEmpireIndex = Snapshots.Game.MajorEmpires[this.selectedMajorEmpire].EmpireIndex;
            Archetype currentArchetypes = Snapshots.Game.MajorEmpires[this.selectedMajorEmpire].Archetypes;
            Bias currentBiases = Snapshots.Game.MajorEmpires[this.selectedMajorEmpire].Biases;

            GUILayout.Label(string.Format("Empire {0}: {1}", selectedEmpireIndex, currentArchetypes));

            GUILayout.BeginHorizontal();
            {
                // Counting starts at 1, so the row is closed after the 4th, 8th and later buttons.
                // With 6 values, buttons 1 to 4 fill the first row, while 5, 6 and the hint label
                // fill the second.
                int buttonCount = 1;
                // Enum.GetValues yields every member the enum declares, so each declared member
                // gets its own button.
                foreach (Archetype buttonArchetype in Enum.GetValues(typeof(Archetype)))
                {
                    this.AddOrRemoveArchetypeButton(selectedEmpireIndex, currentArchetypes, buttonArchetype);

                    if (buttonCount > 0 && buttonCount % 4 == 0)
                    {
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }

                    ++buttonCount;
                }
                GUILayout.Label("Click on an archetype to add or remove it.");
            }
            GUILayout.EndHorizontal();

            GUILayout.Label(string.Format("Empire {0}: {1}", selectedEmpireIndex, currentBiases));

            GUILayout.BeginHorizontal();
            {
                int buttonCount = 1;
                foreach (Bias buttonBias in Enum.GetValues(typeof(Bias)))
                {
                    this.AddOrRemoveBiasButton(selectedEmpireIndex, currentBiases, buttonBias);

                    if (buttonCount > 0 && buttonCount % 4 == 0)
                    {
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }

                    ++buttonCount;
                }
                GUILayout.Label("Click on a bias to add or remove it.");
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// currentArchetypes is a copy of an enum value, so changing it here leaves the snapshot
        /// untouched. The label above changes only when the snapshot itself does.
        /// </summary>
        private void AddOrRemoveArchetypeButton(Int32 empireIndex, Archetype currentArchetypes, Archetype buttonArchetype)
        {
            if (GUILayout.Button(buttonArchetype.ToString()) == true)
            {
                // Toggles the clicked flag. With A|B set, clicking B gives A and clicking C gives
                // A|B|C. If a button's value spans several bits and any of them is set, all of
                // those bits are cleared.
                if ((currentArchetypes & buttonArchetype) == 0)
                {
                    currentArchetypes |= buttonArchetype;
                }
                else
                {
                    currentArchetypes &= ~buttonArchetype;
                }

                OrderChangeArchetypes orderChangeArchetypes = new OrderChangeArchetypes();
                orderChangeArchetypes.Archetypes = currentArchetypes;
                // The order carries the whole new flag set, not just the flag that changed, and is
                // posted for the empire's EmpireIndex.
                SandboxManager.PostOrder(orderChangeArchetypes, empireIndex);
            }
        }

        private void AddOrRemoveBiasButton(Int32 empireIndex, Bias currentBiases, Bias buttonBias)
        {
            // Uses the same toggle logic as AddOrRemoveArchetypeButton, applied to the Bias flags
            // and posted as an OrderChangeBiases.
            if (GUILayout.Button(buttonBias.ToString()) == true)
            {
                if ((currentBiases & buttonBias) == 0)
                {
                    currentBiases |= buttonBias;
                }
                else
                {
                    currentBiases &= ~buttonBias;
                }

                OrderChangeBiases orderChangeBiases = new OrderChangeBiases();
                orderChangeBiases.Biases = currentBiases;
                SandboxManager.PostOrder(orderChangeBiases, empireIndex);
            }
        }
    }
}
