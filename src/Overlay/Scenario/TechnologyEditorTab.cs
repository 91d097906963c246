/*
 * Editor tab that lists one major empire's technologies from a scenario-edition snapshot and posts
 * sandbox orders to enqueue, unlock, clear the queue or unlock everything. Start and
 * OnEmpireIndexChanged start the snapshot for the current empire index, and Stop stops it when
 * present, so Draw reads data the snapshot has filled for that empire. Draw renders a toolbar,
 * then a scrolling list of snapshot technologies with per-row buttons, then a list of database
 * technologies the snapshot does not index. Clicks never change state directly; each one posts an
 * order carrying the empire index.
 */
using System;
using System.Linq;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    public class TechnologyEditorTab : EditorTab
    {
        // Methods
        public TechnologyEditorTab()
        {
        }

        public override void Draw()
        {
            base.Draw();
            var gameData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
            var data = Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionTechnologySnapshot.PresentationData;
            // Nothing is drawn until the snapshot reports data for the selected empire. A negative
            // index on either side, or a mismatch right after switching empires, returns early.
            if (this.empireIndex < 0 || data.EmpireIndex < 0 || this.empireIndex != data.EmpireIndex)
            {
                return;
            }

            // A non-empty current technology name is treated as research in progress. It enables
            // "Clear queue" and disables every "Enqueue" button below.
            bool hasTechnologyDefinitionName = !StaticString.IsNullOrEmpty(gameData.EmpireInfo[this.empireIndex].CurrentTechnologyInfo.TechnologyDefinitionName);
            using (new GUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                // GUI.enabled is global Unity state that applies to every control drawn after it.
                // Each button therefore sets it first, and it is put back to true afterwards so
                // the disabled state does not leak into later controls.
                GUI.enabled = hasTechnologyDefinitionName;
                if (GUILayout.Button("Clear queue", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(100.0f) }))
                {
                    SandboxManager.PostOrder(new EditorOrderClearTechnologyQueue()
                    {
                        EmpireIndex = this.empireIndex
                    });
                }
                GUI.enabled = true;
                if (GUILayout.Button("UnlockAll", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(100.0f) }))
                {
                    SandboxManager.PostOrder(new EditorOrderCompleteAllTechnology()
                    {
                        EmpireIndex = this.empireIndex
                    });
                }
            }

            GUILayout.Space(5.0f);
            // One scroll view wraps both lists and is closed near the end of Draw. scrollPosition
            // is kept in a field so the scroll offset survives from frame to frame.
            this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition);
            var technologyDatabase = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.TechnologyDefinition>(false);
            TechnologyInfo[] technologyInfo = data.TechnologyInfo;
            for (int i = 0; i < technologyInfo.Length; i++)
            {
                TechnologyInfo info = technologyInfo[i];
                using (new GUILayout.HorizontalScope())
                {
                    // Row labels are greyed out for the Unlocked and Locked states and stay
                    // enabled for every other state.
                    GUI.enabled = (info.TechnologyState != TechnologyStates.Unlocked) && (info.TechnologyState != TechnologyStates.Locked);
                    technologyDatabase.GetValue(info.TechnologyDefinitionName);
                    string localizedTitle = DataUtils.GetLocalizedTitle(info.TechnologyDefinitionName);
                    GUILayout.Label($"{info.TechnologyDefinitionName.ToString()} ({localizedTitle})");
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(info.TechnologyState.ToString());
                    // Enqueue is available only when no research is in progress, the technology is
                    // not AlreadyUnlocked and it is not already queued.
                    GUI.enabled = !hasTechnologyDefinitionName && ((info.TechnologyState != TechnologyStates.AlreadyUnlocked) && !info.IsInQueue);
                    if (GUILayout.Button("Enqueue", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(50.0f) }))
                    {
                        SandboxManager.PostOrder(new EditorOrderEnqueueTechnology()
                        {
                            EmpireIndex = this.empireIndex,
                            TechnologyName = info.TechnologyDefinitionName
                        });
                    }
                    // Unlock stays enabled for every state except AlreadyUnlocked, including
                    // Locked.
                    GUI.enabled = info.TechnologyState != TechnologyStates.AlreadyUnlocked;
                    if (GUILayout.Button("Unlock", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(50.0f) }))
                    {
                        SandboxManager.PostOrder(new EditorOrderCompleteTechnology()
                        {
                            EmpireIndex = this.empireIndex,
                            TechnologyName = info.TechnologyDefinitionName
                        });
                    }
                }
            }
            // Reset here so the disabled state left by the last row does not grey out the heading
            // and the second list.
            GUI.enabled = true;
            GUILayout.Space(5.0f);
            GUILayout.Label("Obsolete technologies:");
            bool noTechObsolete = true;
            // Database technologies are walked in name order. Any entry with visibility flags set
            // is skipped.
            foreach (Cyrotor.Mercury.Data.Simulation.TechnologyDefinition item in technologyDatabase.OrderBy((Cyrotor.Mercury.Data.Simulation.TechnologyDefinition t) => t.Name))
            {
                if (item.Visibility != Data.Simulation.TechnologyDefinition.VisibilityFlags.None)
                {
                    continue;
                }
                StaticString technology = item.Name;
                // Only technologies for which GetTechnologyIndex returns zero or less get a row
                // here. These rows offer Unlock but no Enqueue.
                if (data.GetTechnologyIndex(technology) > 0)
                {
                    continue;
                }

                using (new GUILayout.HorizontalScope())
                {
                    string localizedTitle = DataUtils.GetLocalizedTitle(technology);
                    GUILayout.Label($"{technology.ToString()} ({localizedTitle})");
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Unlock", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(50.0f) }))
                    {
                        SandboxManager.PostOrder(new EditorOrderCompleteTechnology()
                        {
                            EmpireIndex = this.empireIndex,
                            TechnologyName = item.Name
                        });
                    }
                }
                // This is cleared only after a row has been drawn, so the placeholder label below
                // appears only when the loop drew nothing.
                noTechObsolete = false;
            }
            if (noTechObsolete)
            {
                GUILayout.Label("(No obsolete technology.)");
            }
            GUILayout.EndScrollView();
            // Re-enables the GUI after the scroll view for any controls drawn after this tab.
            GUI.enabled = true;
        }

        protected override void OnEmpireIndexChanged()
        {
            // Restarts the snapshot for the newly selected empire. Draw keeps showing nothing
            // until the snapshot's EmpireIndex catches up.
            Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionTechnologySnapshot.Start(this.empireIndex);
        }

        public override void Start()
        {
            base.Start();
            Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionTechnologySnapshot.Start(this.empireIndex);
        }

        public override void Stop()
        {
            // The snapshot is stopped only when it exists, and base.Stop runs afterwards in either
            // case.
            if (Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionTechnologySnapshot != null)
            {
                Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionTechnologySnapshot.Stop();
            }
            base.Stop();
        }

        // Properties
        public override EmpireTypeFlags AllowedEmpireTypeFlags
        {
            get
            {
                // Only major empires can be chosen for this tab.
                return EmpireTypeFlags.MajorEmpire;
            }
        }

        public override string Name
        {
            get
            {
                return "Technology";
            }
        }

        // Fields
        private Vector2 scrollPosition;
    }
}
