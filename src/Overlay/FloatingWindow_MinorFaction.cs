/*
 * Draws a debug window that lists minor faction counts against their maximums and the crisis
 * faction count, followed by a scrollable list of active minor empires and animal groups, each
 * with Locate and Remove buttons. OnDrawWindowClientArea runs a chain of readiness checks: the
 * runtime service, a loaded runtime in the in-game state, the presentation, and the minor faction
 * snapshot. It shows a waiting label for the first check that fails. Once every check passes, it
 * starts the snapshot a single time, tracked by isRunning. OnBecomeInvisible stops the snapshot
 * and clears the flag, so the next visible draw starts it again. Remove buttons never edit data
 * directly; they post editor orders to the sandbox, keyed by array index.
 */
using Cyrotor.Graphics.Maps;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics.Presentation;
using Cyrotor.Graphics.Raycaster;
using Cyrotor.Graphics.Texts;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_MinorFaction : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// True between the snapshot Start call in the draw method and the Stop call in
        /// OnBecomeInvisible, so Start is not repeated on every GUI event.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Kept across frames so the list keeps its scroll offset; GUILayout.BeginScrollView takes
        /// the old value and returns the updated one.
        /// </summary>
        private Vector2 scrollPosition;

        #region Protected properties

        /// <summary>
        /// Stays null until the draw method finds the service, so every draw before that shows only
        /// the waiting label.
        /// </summary>
        protected IRuntimeService RuntimeService { get; private set; }

        #endregion Protected properties

        #region Protected methods

        /// <summary>
        /// The flag is cleared even when the snapshot is null, so the next draw with a snapshot
        /// available calls Start again.
        /// </summary>
        protected override void OnBecomeInvisible()
        {
            base.OnBecomeInvisible();

            if (Snapshots.MinorFactionFloatingWindowSnapshot != null)
            {
                Snapshots.MinorFactionFloatingWindowSnapshot.Stop();
            }

            isRunning = false;
        }

        #endregion Protected methods

        #region Protected virtual methods

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            if (!this.IsVisible)
            {
                return;
            }
            // Resets tints set by earlier GUI code so they don't carry into this window.
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;
            if (RuntimeService == null)
            {
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea"))
                {
                    GUILayout.Label("Waiting for the runtime service...");
                }
                // The field is set only during Repaint, the last event of a frame, so the switch
                // to the main branch happens at the next frame's Layout and both events of one
                // frame draw the same controls, as IMGUI requires.
                if (Event.current.type == EventType.Repaint)
                {
                    RuntimeService = Services.GetService<IRuntimeService>();
                }
                return;
            }
            // Short-circuit order matters: HasBeenLoaded and FiniteStateMachine are read only when
            // Runtime is non-null. The following branch compares exact types, so a state derived
            // from RuntimeState_InGame still shows the waiting label.
            if (RuntimeService.Runtime == null || !RuntimeService.Runtime.HasBeenLoaded || RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
            {
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea"))
                {
                    GUILayout.Label("Waiting for the runtime...");
                }
            }
            else if (RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea"))
                {
                    GUILayout.Label("Waiting for the runtime state...");
                }
            }
            else if (!Presentation.Presentation.HasBeenStarted)
            {
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea"))
                {
                    GUILayout.Label("Waiting for the presentation...");
                }
            }
            else if (Snapshots.MinorFactionFloatingWindowSnapshot == null)
            {
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea"))
                {
                    GUILayout.Label("Waiting for snapshots...");
                }
            }
            else
            {
                // Starts the snapshot on the first fully ready draw; later draws skip this until
                // OnBecomeInvisible resets the flag.
                if(!isRunning)
                {
                    Snapshots.MinorFactionFloatingWindowSnapshot.Start();
                    isRunning = true;
                }

                // The client area has a fixed 500-pixel height, and the faction list below scrolls
                // inside it.
                using (new GUILayout.VerticalScope((GUIStyle)"Widget.ClientArea", GUILayout.Height(500f)))
                {
                    GUILayout.Label("Global era : " + Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.GlobalEra.ToString());
                    // Each row shows the current count against the maximum for that category,
                    // using the helper below.
                    DrawMinorFactionInfo("Peaceful animal", Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.NumberOfPeacefulAnimalFaction, Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.MaxNumberOfPeacefulAnimalFaction);
                    DrawMinorFactionInfo("Violent animal", Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.NumberOfViolentAnimalFaction, Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.MaxNumberOfViolentAnimalFaction);

                    DrawMinorFactionInfo("Peaceful human", Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.NumberOfPeacefulHumanFaction, Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.MaxNumberOfPeacefulHumanFaction);
                    DrawMinorFactionInfo("Violent human", Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.NumberOfViolentHumanFaction, Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.MaxNumberOfViolentHumanFaction);

                    // The Total row uses separate total fields from the snapshot rather than
                    // summing the four rows above.
                    DrawMinorFactionInfo("Total", Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.TotalNumberOfMinorFaction, Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.TotalMaxNumberOfMinorFaction);
                    using (new GUILayout.HorizontalScope())
                    {
                        GUILayout.Label("Crisis faction");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.NumberOfCrisisFaction.ToString());
                    }
                    // The list is drawn inside the same fixed-height vertical scope, so it takes
                    // whatever height the count rows leave.
                    DrawMinorFactionList();
                }
            }
        }

        /// <summary>
        /// Draws one row with the name on the left and the counts on the right, pushed apart by
        /// FlexibleSpace; for example, 3 and 5 display as "3 / 5".
        /// </summary>
        private void DrawMinorFactionInfo(string name, int currentCount, int maxCount)
        {

            using (new GUILayout.HorizontalScope())
            {
                GUILayout.Label(name);
                GUILayout.FlexibleSpace();
                GUILayout.Label(currentCount.ToString() + " / " + maxCount.ToString());
            }
        }

        private void DrawMinorFactionList()
        {
            GUILayout.Space(5f);
            // This scroll view opens before either list and closes at the end of the method, so
            // both lists share one scroll region. Empty or null arrays skip their block without
            // skipping EndScrollView.
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            // Empire data comes from the game snapshot, while the animal groups below come from
            // the minor faction snapshot.
            EmpireInfo[] empireInfos = Snapshots.GameSnapshot.PresentationData.EmpireInfo;
            if (empireInfos != null && empireInfos.Length >0)
            { 
                // Minor empires sit right after the major empires in the array; with 4 majors and
                // 3 minors, the loop visits indices 4, 5 and 6.
                int firstMinorIndex = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
                int lastMinorIndex = firstMinorIndex + Snapshots.GameSnapshot.PresentationData.NumberOfMinorEmpires;
                for (int minorFactionIndex = firstMinorIndex; minorFactionIndex < lastMinorIndex; minorFactionIndex++)
                {
                    EmpireInfo minorFactionInfo = empireInfos[minorFactionIndex];
                    // Entries whose status is None or Strike are skipped entirely and get no row.
                    if (minorFactionInfo.MinorFactionStatus != MinorFactionStatuses.None
                        && minorFactionInfo.MinorFactionStatus != MinorFactionStatuses.Strike)
                    {
                        // A row is drawn only when the tile index gives a valid world position, so
                        // Locate always has a real tile to center on.
                        WorldPosition worldPosition = new WorldPosition(minorFactionInfo.TileIndex);
                        if (worldPosition != WorldPosition.Invalid)
                        {
                            using (new GUILayout.HorizontalScope())
                            {
                                GUI.enabled = true;
                                // The remaining lifetime is a fixed-point value rounded up for
                                // display; for example, 2.25 turns shows as 3.
                                GUILayout.Label(string.Format("{0} \n{1} turn(s) remaining", minorFactionInfo.CurrentFactionDefinitionName, (int)Cyrotor.FixedPoint.Ceiling(minorFactionInfo.RemainingLifeTimeInTurns)));
                                GUILayout.FlexibleSpace();
                                GUI.enabled = true;

                                // GUILayout.Button returns true only on the event where the click
                                // happens, so the camera is centered once per click.
                                if (GUILayout.Button("Locate", (GUIStyle)"PopupWindow.ToolbarButton", new GUILayoutOption[1]
                                {
                                    GUILayout.Width(60f)
                                }))
                                {
                                    Presentation.Presentation.PresentationCameraController.CenterCameraAt(worldPosition);
                                }

                                GUI.enabled = true;
                                if (GUILayout.Button("Remove", (GUIStyle)"PopupWindow.ToolbarButton", new GUILayoutOption[1]
                                {
                                    GUILayout.Width(60f)
                                }))
                                {               
                                    // The order carries the index into the full empire array, not
                                    // the position among minor empires; for example, the first
                                    // minor after 4 majors is sent as 4.
                                    EditorOrderRemoveMinorEmpire editorOrder = new EditorOrderRemoveMinorEmpire();
                                    editorOrder.MinorEmpireIndex = minorFactionIndex;
                                    SandboxManager.PostOrder(editorOrder);
                                }
                            }
                            GUI.enabled = true;
                            GUILayout.Space(5f);
                        }
                    }
                }

            }

            // Animal groups are listed after the empires, inside the same scroll view.
            AnimalGroupInfo[] animalGroupInfos = Snapshots.MinorFactionFloatingWindowSnapshot.PresentationData.AnimalGroupInfo;
            if (animalGroupInfos != null && animalGroupInfos.Length > 0)
            {
                for (int animalGroupIndex = 0; animalGroupIndex < animalGroupInfos.Length; animalGroupIndex++)
                {
                    AnimalGroupInfo animalGroupInfo = animalGroupInfos[animalGroupIndex];
                    if (animalGroupInfo.MinorFactionStatus != MinorFactionStatuses.None
                        && animalGroupInfo.MinorFactionStatus != MinorFactionStatuses.Strike)
                    {
                        WorldPosition worldPosition = new WorldPosition(animalGroupInfo.TileIndex);
                        if (worldPosition != WorldPosition.Invalid)
                        {
                            using (new GUILayout.HorizontalScope())
                            {
                                GUI.enabled = true;
                                // Unlike the empire rows, this value is printed as it comes,
                                // without rounding.
                                GUILayout.Label(string.Format("{0} \n{1} turn(s) remaining", animalGroupInfo.UnitDefinitionName, animalGroupInfo.RemainingLifeTimeInTurns));

                                GUILayout.FlexibleSpace();
                                GUI.enabled = true;

                                if (GUILayout.Button("Locate", (GUIStyle)"PopupWindow.ToolbarButton", new GUILayoutOption[1]
                                {
                                    GUILayout.Width(60f)
                                }))
                                {
                                    Presentation.Presentation.PresentationCameraController.CenterCameraAt(worldPosition);
                                }

                                GUI.enabled = true;
                                if (GUILayout.Button("Remove", (GUIStyle)"PopupWindow.ToolbarButton", new GUILayoutOption[1]
                                {
                                    GUILayout.Width(60f)
                                }))
                                {
                                    EditorOrderRemoveAnimalGroup editorOrder = new EditorOrderRemoveAnimalGroup();
                                    // Here the index is the position in the animal group array
                                    // itself, starting at 0.
                                    editorOrder.AnimalGroupIndex = animalGroupIndex;
                                    SandboxManager.PostOrder(editorOrder);
                                }
                            }
                            GUI.enabled = true;
                            GUILayout.Space(5f);
                        }
                    }
                }
            }
            // Closes the scroll view opened at the top of the method; both paths reach this line.
            GUILayout.EndScrollView();

        }
        #endregion Protected virtual methods
    }
}
