/*
 * Scenario editor tab for viewing and editing the civics of one major empire, chosen by the
 * inherited empireIndex. Start and Stop bracket the civics screen snapshot, activating and then
 * releasing its previous-civics-info data. Each Draw checks the index against the game snapshot's
 * major empire count, then lists every civic from the civics snapshot with its status and choices,
 * using definitions from the civic database. Unlock, UnlockAll and Activate post editor orders to
 * SandboxManager rather than changing data here. The list always shows whatever the snapshots
 * currently hold.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Sandbox;
using static Cyrotor.Mercury.UI.Utils;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    public class CivicsEditorTab : EditorTab
    {
        private Vector2 scrollPosition;

        public override String Name => "Civics";
        public override EmpireTypeFlags AllowedEmpireTypeFlags => EmpireTypeFlags.MajorEmpire;
        
        public override void Start()
        {
            base.Start();
            Interop.Snapshots.CivicsScreenSnapshot.Start(Interop.CivicsScreenSnapshot.ActivationFlags.PreviousCivicsInfo);
        }

        public override void Stop()
        {
            // Release is skipped when the snapshot no longer exists, using the same activation
            // flag that Start passed.
            if (Cyrotor.Mercury.Interop.Snapshots.CivicsScreenSnapshot != null)
            {
                Interop.Snapshots.CivicsScreenSnapshot.Stop(Interop.CivicsScreenSnapshot.ActivationFlags.PreviousCivicsInfo);
            }

            base.Stop();
        }

        public override void Draw()
        {
            base.Draw();

            Interop.GameSnapshot.Data GameData = Interop.Snapshots.GameSnapshot.PresentationData;

            // An index outside the major empires draws nothing. With 4 major empires, index 4 or
            // -1 returns here.
            if (this.empireIndex < 0 || this.empireIndex >= GameData.NumberOfMajorEmpires)
                return;

            Interop.EmpireInfo empireInfoFromScenario = GameData.EmpireInfo[this.empireIndex];

            using (new GUILayout.HorizontalScope())
            {
            }

            IDatabase<CivicDefinition> civicDatabase = Databases.GetDatabase<CivicDefinition>(false);
            Interop.CivicInfo[] civicInfos = Interop.Snapshots.CivicsScreenSnapshot.PresentationData.CivicInfo;
            Int32 civicCount = civicInfos.Length;

            using (new GUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("UnlockAll", "PopupWindow.ToolbarButton", GUILayout.Width(80f)))
                {
                    // Posts one unlock order per civic whose status for this empire is Locked.
                    // With statuses Locked, Unlocked and Locked, two orders are posted.
                    for (Int32 i = 0; i < civicCount; i++)
                    {
                        Interop.CivicInfo civicInfo = civicInfos[i];
                        if(civicInfo.CivicStatusPerMajorEmpire[this.empireIndex] == CivicStatuses.Locked)
                        {
                            SandboxManager.PostOrder(new Interop.EditorOrderUnlockCivic()
                            {
                                EmpireIndex = this.empireIndex,
                                CivicName = civicInfo.CivicDefinitionName,
                            });
                        }
                    }
                }
            }
            GUILayout.Space(5f);

            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            for(Int32 i = 0; i < civicCount; i++)
            {
                Interop.CivicInfo civicInfo = civicInfos[i];
                CivicStatuses civicStatus = civicInfo.CivicStatusPerMajorEmpire[this.empireIndex];
                CivicDefinition civicDef = civicDatabase.GetValue(civicInfo.CivicDefinitionName);

                using (new GUILayout.HorizontalScope())
                {
                    // Both Unlocked and Activated count as unlocked. The civic's label is drawn
                    // enabled only in that case, and greyed otherwise.
                    Boolean isCivicUnlocked = civicStatus == CivicStatuses.Unlocked || civicStatus == CivicStatuses.Activated;
                    GUI.enabled = isCivicUnlocked;

                    String civicDefLocalizedTitle = null;
                    // If no localized title is found, the fixed "Missing UIMapper" text is shown
                    // in its place.
                    if (!DataUtils.TryGetLocalizedTitle(civicDef.Name, out civicDefLocalizedTitle))
                        civicDefLocalizedTitle = "Missing UIMapper";
                    
                    GUILayout.Label($"{civicDef.Name} ({civicDefLocalizedTitle}) | {civicStatus}");
                    GUILayout.FlexibleSpace();

                    // The Unlock button is clickable only for a civic that is not yet unlocked.
                    GUI.enabled = !isCivicUnlocked;
                    if (GUILayout.Button("Unlock", "PopupWindow.ToolbarButton", GUILayout.Width(60f)))
                    {
                        SandboxManager.PostOrder(new Interop.EditorOrderUnlockCivic()
                        {
                            EmpireIndex = this.empireIndex,
                            CivicName = civicInfo.CivicDefinitionName,
                        });
                    }
                }

                Int32 civicChoicesCount = civicDef.Choices.Length;
                for(Int32 j = 0; j < civicChoicesCount; j++)
                {
                    using (new GUILayout.HorizontalScope())
                    {
                        CivicChoice civicChoice = civicDef.Choices[j];
                        // A choice is active when its index equals this empire's active choice
                        // index. That row is drawn enabled with the "=>" marker and its Activate
                        // button disabled, while the other rows are greyed with Activate
                        // clickable.
                        Boolean isCivicActiveChoice = j == civicInfo.ActiveChoiceIndexPerMajorEmpire[this.empireIndex];
                        GUI.enabled = isCivicActiveChoice;

                        String prefix = isCivicActiveChoice ? "  =>" : "     -";
                        String civicChoiceLocalizedTitle = null;
                        if (!DataUtils.TryGetLocalizedTitle(civicChoice.Name, out civicChoiceLocalizedTitle))
                            civicChoiceLocalizedTitle = "Missing UIMapper";

                        GUILayout.Label($"{prefix} {civicChoice.Name} ({civicChoiceLocalizedTitle})");
                        GUILayout.FlexibleSpace();

                        GUI.enabled = !isCivicActiveChoice;
                        if (GUILayout.Button("Activate", "PopupWindow.ToolbarButton", GUILayout.Width(60f)))
                        {
                            // The order carries the index j of the clicked choice within the civic
                            // definition's Choices array.
                            SandboxManager.PostOrder(new Interop.EditorOrderActivateCivic()
                            {
                                EmpireIndex = this.empireIndex,
                                CivicName = civicInfo.CivicDefinitionName,
                                ChoiceIndex = j,
                            });
                        }
                    }
                }

                GUILayout.Space(5f);
            }
            GUILayout.EndScrollView();

            // GUI.enabled is global IMGUI state left false by the rows above, so it is reset here
            // to keep later drawing enabled.
            GUI.enabled = true;
        }
    }
}
