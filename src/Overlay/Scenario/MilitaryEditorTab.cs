/*
 * Draws the military panel of the scenario editor with Unity's immediate-mode GUI. Each frame it
 * shows one of three things: editing of the army under the army cursor, editing of the squadron
 * under the squadron cursor, or a unit list for placing a new army. Every edit is sent as an
 * editor order through SandboxManager.PostOrder, keyed by the formation's tile index, while the
 * values on screen are read from the presentation snapshots. The unit list is built from the
 * constructible database on first use and then reused. The mission target fields and the
 * destroy-confirmation flag live on the tab, so they persist across frames and are shared between
 * rows and panels.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    /// <summary>
    /// Start must run before an army is selected, because the mission rows are drawn from the array
    /// Start fills.
    /// </summary>
    public class MilitaryEditorTab : EditorTab
    {
        /// <summary>
        /// Created by GenerateUnitList on the first draw of the creation panel and kept for the
        /// tab's lifetime. Nothing in this class rebuilds it, so database changes made after that
        /// are not listed.
        /// </summary>
        private FilteredSelectionList unitList;

        // mission
        private bool showMissionTypes = false;

        // destroy
        private bool showDestroyButton = false;

        /// <summary>
        /// Every value of ArmyMissionTypes, filled in Start; the mission list draws one row per
        /// entry, in this order.
        /// </summary>
        private ArmyMissionTypes[] armyMissionTypes;

        private string targetIndexField;      // Unity GUI text field content
        /// <summary>
        /// Shared by the MoveToTerritory, OccupyPOI and ProtectIntegratedCamp rows, so text typed
        /// in one of those rows appears in the others. Null or unparsable text reads as tile -1.
        /// </summary>
        private string targetTileIndexField;  // Unity GUI text field content
        /// <summary>
        /// Shared by the pillage and regional-conquest rows and parsed into the order's
        /// TargetIndex; text that is not an integer reads as -1.
        /// </summary>
        private string targetTerritoryIndexField;  // Unity GUI text field content
        /// <summary>
        /// Read only by the LiberateCity row and parsed as an unsigned 64-bit GUID; anything
        /// unparsable becomes 0.
        /// </summary>
        private string targetGuidField;       // Unity GUI text field content

        public override string Name
        {
            get { return "Military"; }
        }

        public override EmpireTypeFlags AllowedEmpireTypeFlags
        {
            get { return EmpireTypeFlags.AnyEmpire; }
        }

        public override void Start()
        {
            base.Start();

            // Enum.GetValues returns the values sorted by their numeric value, which fixes the
            // order of the mission rows.
            this.armyMissionTypes =
                Enum.GetValues(typeof(ArmyMissionTypes))
                    .OfType<ArmyMissionTypes>()
                    .ToArray();
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Draw()
        {
            base.Draw();

            // The order of the checks matters: an enabled army cursor wins over an enabled
            // squadron cursor, and the creation list appears only when neither is enabled.
            if (Snapshots.ArmyCursorSnapshot.Enabled)
                this.DrawSelectedArmyEdition();
            else if (Snapshots.SquadronCursorSnapshot.Enabled)
                this.DrawSelectedSquadronEdition();
            else
                this.DrawArmyCreation();
        }

        protected override void OnEmpireIndexChanged()
        {
            // Keeps a placement cursor that is already active in step with the owner chosen in the
            // tab, so the next army goes to the new empire and animal group without picking the
            // unit again. Any other kind of cursor is left alone.
            EditorArmyPlacementCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorArmyPlacementCursor;
            if (cursor != null)
            {
                cursor.EmpireIndex = this.empireIndex;
                cursor.AnimalGroupIndex = this.animalGroupIndex;
            }
        }


        #region EditorArmyPlacementCursor

        private void DrawArmyCreation()
        {
            var gameData = Snapshots.GameSnapshot.PresentationData;

            // Built lazily, on the first frame the creation panel is drawn.
            if (unitList == null)
                GenerateUnitList();

            // Stays null when the current cursor is not an army placement cursor.
            string currentDefinition = null;
            EditorArmyPlacementCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorArmyPlacementCursor;
            if(cursor != null)
                currentDefinition = cursor.UnitDefinitionName.ToString();

            // Draw returns the name that is selected after this frame. A value that differs from
            // the cursor's name means the user picked another entry or cleared the selection.
            string newDefinition = this.unitList.Draw(currentDefinition);
            if (newDefinition != currentDefinition)
            {
                // Clearing the selection backs out of the placement cursor. Choosing a name
                // replaces the cursor with a new placement cursor for the tab's empire, animal
                // group and that unit.
                if (string.IsNullOrEmpty(newDefinition))
                    cursor.Back();
                else
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorArmyPlacementCursor(this.empireIndex, this.animalGroupIndex, new StaticString(newDefinition));
            }
        }

        private void DrawSelectedArmyEdition()
        {
            GameSnapshot.Data    gameData = Snapshots.GameSnapshot.PresentationData;
            // Data for the army under the army cursor; its TileIndex identifies the army in every
            // order posted from this panel.
            ArmyCursorSnapshot.Data formationSnapshot = Snapshots.ArmyCursorSnapshot.PresentationData;

            GUILayout.Label("Selected army: '" + formationSnapshot.EntityName.ToString() + "'");

            // movement ratio
            GUILayout.BeginHorizontal();
            {
                // The label shows the snapshot's ratio, not the value a button has just requested.
                GUILayout.Label($"Movement ratio: {formationSnapshot.MovementRatio}");
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Set to 0", GUILayout.Width(100)))
                    SandboxManager.PostOrder(
                        new EditorOrderSetArmyMovementRatio
                            {
                                ArmyTileIndex = formationSnapshot.TileIndex,
                                MovementRatio = 0
                            });
                if (GUILayout.Button("Set to 1", GUILayout.Width(100)))
                    SandboxManager.PostOrder(
                        new EditorOrderSetArmyMovementRatio
                            {
                                ArmyTileIndex = formationSnapshot.TileIndex,
                                MovementRatio = 1
                            });
            }
            GUILayout.EndHorizontal();

            // mission
            ArmyMissionInfo currentMission = new ArmyMissionInfo
                                                 {
                                                     MissionType = ArmyMissionTypes.None,
                                                     TargetEntityGUID = default,
                                                     TargetIndex = -1,
                                                     TargetWorldPosition = WorldPosition.Invalid
                                                 };
            // The default above (None, index -1, invalid position) stands for an army without a
            // mission, which is marked by a negative ArmyMissionIndex. Any other index selects the
            // army's entry in the game snapshot's mission table.
            if (formationSnapshot.ArmyMissionIndex >= 0)
                currentMission = gameData.ArmyMissionInfo.Data[formationSnapshot.ArmyMissionIndex];

            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("Mission: " + currentMission.PrettyPrint());
                GUILayout.FlexibleSpace();
                // One button opens and closes the mission rows, and reads Cancel while they are
                // open.
                if (GUILayout.Button(this.showMissionTypes ? "Cancel" : "Change", GUILayout.Width(100)))
                    this.showMissionTypes = !this.showMissionTypes;
            }
            GUILayout.EndHorizontal();
            if (this.showMissionTypes == true)
            {
                // currentMission is passed by ref to each row, which only reads it to mark the
                // active type and to compare targets.
                int missionTypesCount = this.armyMissionTypes.Length;
                for (int i = 0; i < missionTypesCount; i++)
                {
                    this.DrawArmyMissionButton(
                        formationSnapshot.TileIndex,
                        ref currentMission,
                        armyMissionTypes[i]);
                }
                // Legend for the hints that DrawArmyMissionButton puts after each mission name.
                GUILayout.Label("M: available for Major empires, m: available for minor empires");
            }

            // Destroy
            this.showDestroyButton = GUILayout.Toggle(this.showDestroyButton, "Destroy army");
            // Works as a two-step confirmation: the toggle arms it, only Yes posts the destroy
            // order, and Yes and No both disarm it. The flag is shared with the squadron panel, so
            // an armed toggle stays armed when the selection moves between an army and a squadron.
            if (this.showDestroyButton == true)
            {
                GUILayout.BeginHorizontal();
                    GUILayout.Label("Are you sure ? ");
                    if (GUILayout.Button("Yes", GUILayout.Width(100)))
                    {
                        SandboxManager.PostOrder(
                            new EditorOrderDestroyArmy
                                {
                                    ArmyTileIndex = formationSnapshot.TileIndex
                                });
                        this.showDestroyButton = false;
                    }
                    if (GUILayout.Button("No", GUILayout.Width(100)))
                    {
                        this.showDestroyButton = false;
                    }
                GUILayout.EndHorizontal();
            }

            // Units
            GUILayout.Space(10.0f);
            GUILayout.Label("Units:");

            int armyUnitCount;
            {
                // A null UnitInfo array counts as zero units, so no rows are drawn.
                armyUnitCount = formationSnapshot.UnitInfo?.Length ?? 0;
                for (int i = 0; i < armyUnitCount; i++)
                {
                    // Taken by ref so the unit entry is read in place for the label.
                    ref UnitInfo unit = ref formationSnapshot.UnitInfo[i];
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label($"     {i}. {unit.UnitDefinitionName}");

                        GUILayout.FlexibleSpace();
                        // The order carries the row position i, which is the unit's index as
                        // listed in this snapshot.
                        if (GUILayout.Button("Remove", GUILayout.Width(100)))
                        {
                            SandboxManager.PostOrder(
                                new EditorOrderRemoveUnitFromArmy
                                    {
                                        ArmyTileIndex = formationSnapshot.TileIndex,
                                        UnitIndex = i
                                    });
                        }
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }

        /// <summary>
        /// Draws one mission row: the type name with a hint of the empire kinds it suits, an input
        /// for the target when the type needs one, and a Set button. Set posts an
        /// EditorOrderSetArmyMission for the army at armyTileIndex with the parsed targets.
        /// </summary>
        private void DrawArmyMissionButton(int armyTileIndex,
                                           ref ArmyMissionInfo currentMission,
                                           ArmyMissionTypes wantedArmyMissionType)
        {
            GUILayout.BeginHorizontal();
            {
                string availabilityHint;
                // Any type not listed here gets the "-" hint.
                switch (wantedArmyMissionType)
                {
                    case ArmyMissionTypes.None:
                    case ArmyMissionTypes.MoveToTerritory:
                    case ArmyMissionTypes.DefendTerritory:
                    case ArmyMissionTypes.OccupyPOI:
                        availabilityHint = "M,m";
                        break;
                    case ArmyMissionTypes.DefendPOI:
                    case ArmyMissionTypes.ProtectIntegratedCamp:
                        availabilityHint = "m";
                        break;
                    case ArmyMissionTypes.PillageTerritory:
                    case ArmyMissionTypes.PillageTradeRoute:
                    case ArmyMissionTypes.LiberateCity:
                    case ArmyMissionTypes.RegionalConquerTerritory:
                    case ArmyMissionTypes.RegionalConquerEntity:
                    case ArmyMissionTypes.RegionalConquerArmada:
                        availabilityHint = "M";
                        break;
                    default:
                        availabilityHint = "-";
                        break;
                }
                // The row of the army's current mission uses the active-label style, so it stands
                // out from the other rows.
                GUILayout.Label($"{wantedArmyMissionType} ({availabilityHint})",
                                wantedArmyMissionType == currentMission.MissionType ?
                                    "PopupWindow.ActiveLabel" :
                                    "PopupWindow.Button",
                                GUILayout.Width(175));

                // even if not used for current mission type, kept so they are not resetted
                int targetIndex = -1;
                int targetTileIndex = -1;
                ulong targetGuid = default;
                // Each case draws the input for its kind of target and parses it. The targets a
                // type does not use keep -1, -1 and 0, and these values are still sent with the
                // order.
                switch (wantedArmyMissionType)
                {
                    // no parameters
                    case ArmyMissionTypes.None:
                    case ArmyMissionTypes.DefendTerritory:
                    case ArmyMissionTypes.DefendPOI:
                        GUILayout.FlexibleSpace();
                        break;
                    case ArmyMissionTypes.MoveToTerritory:
                    case ArmyMissionTypes.OccupyPOI:
                    case ArmyMissionTypes.ProtectIntegratedCamp:
                        this.targetTileIndexField = GUILayout.TextField(this.targetTileIndexField);
                        if (!int.TryParse(this.targetTileIndexField, out targetTileIndex))
                            targetTileIndex = -1;
                        break;
                    case ArmyMissionTypes.PillageTerritory:
                    case ArmyMissionTypes.PillageTradeRoute:
                    case ArmyMissionTypes.RegionalConquerTerritory:
                    case ArmyMissionTypes.RegionalConquerEntity:
                    case ArmyMissionTypes.RegionalConquerArmada:
                        this.targetTerritoryIndexField = GUILayout.TextField(this.targetTerritoryIndexField);
                        if (!int.TryParse(this.targetTerritoryIndexField, out targetIndex))
                            targetIndex = -1;
                        break;
                    case ArmyMissionTypes.LiberateCity:
                        this.targetGuidField = GUILayout.TextField(this.targetGuidField);
                        if (!ulong.TryParse(this.targetGuidField, out targetGuid))
                            targetGuid = default(ulong);
                        break;
                    // Types with no input layout draw a notice and return early. EndHorizontal is
                    // called here because the return skips the one at the end, and the group
                    // opened above would otherwise stay open and break the layout.
                    default:
                        GUILayout.Label("Not implemented for scenario editor");
                        GUILayout.EndHorizontal();
                        return;
                }

                // Set is enabled only when the row differs from the current mission in type, GUID,
                // tile index or target index. Example: the army is on MoveToTerritory to tile 42,
                // with target index -1 and no GUID, and the field holds "42". Every comparison is
                // then equal and Set is greyed out; typing "43" enables it.
                GUI.enabled = wantedArmyMissionType != currentMission.MissionType
                                || (SimulationEntityGUID)targetGuid != currentMission.TargetEntityGUID
                                || targetTileIndex != currentMission.TargetWorldPosition.ToTileIndex()
                                || targetIndex != currentMission.TargetIndex;
                if (GUILayout.Button("Set", "PopupWindow.Button", GUILayout.Width(50)))
                {
                    SandboxManager.PostOrder(
                        new EditorOrderSetArmyMission
                            {
                                ArmyTileIndex = armyTileIndex,
                                ArmyMissionType = wantedArmyMissionType,
                                TargetTileIndex = targetTileIndex,
                                TargetIndex = targetIndex,
                                TargetGuid = targetGuid
                            });
                }
                // Restores GUI.enabled so that controls drawn after this row are not greyed out.
                GUI.enabled = true;
            }
            GUILayout.EndHorizontal();
        }

        #endregion


        #region EditorSquadronPlacementCursor
        /// <summary>
        /// Squadron counterpart of the army panel, offering only destruction and unit removal, both
        /// keyed by the squadron's tile index.
        /// </summary>
        private void DrawSelectedSquadronEdition()
        {
            var gameData = Snapshots.GameSnapshot.PresentationData;
            SquadronCursorSnapshot.Data formationSnapshot = Snapshots.SquadronCursorSnapshot.PresentationData;

            GUILayout.Label("Selected squadron: '" + formationSnapshot.EntityName.ToString() + "'");

            // Destroy
            this.showDestroyButton = GUILayout.Toggle(this.showDestroyButton, "Destroy squadron");
            // Same confirmation as the army panel, using the same shared flag.
            if (this.showDestroyButton == true)
            {
                GUILayout.BeginHorizontal();
                    GUILayout.Label("Are you sure ? ");
                    if (GUILayout.Button("Yes", GUILayout.Width(100)))
                    {
                        SandboxManager.PostOrder(
                            new EditorOrderDestroySquadron
                                {
                                    SquadronTileIndex = formationSnapshot.TileIndex
                                });
                        this.showDestroyButton = false;
                    }

                    if (GUILayout.Button("No", GUILayout.Width(100)))
                    {
                        this.showDestroyButton = false;
                    }
                GUILayout.EndHorizontal();
            }

            // Units
            GUILayout.Space(10.0f);
            GUILayout.Label("Units:");

            {
                // A null UnitInfo array yields no rows here either.
                int armyUnitCount = formationSnapshot.UnitInfo?.Length ?? 0;
                for (int i = 0; i < armyUnitCount; i++)
                {
                    ref UnitInfo unit = ref formationSnapshot.UnitInfo[i];
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label($"     {i}. {unit.UnitDefinitionName}");

                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button("Remove", GUILayout.Width(100)))
                        {
                            // The order carries the row position i, which is the unit's index as
                            // listed in this snapshot.
                            SandboxManager.PostOrder(
                                new EditorOrderRemoveUnitFromSquadron
                                {
                                    SquadronTileIndex = formationSnapshot.TileIndex,
                                    UnitIndex = i
                                });
                        }
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        #endregion

        /// <summary>
        /// Collects the name of every unit definition that is neither obsolete nor a naval
        /// transport. The names are sorted with the default string comparer and stored as the
        /// creation panel's list.
        /// </summary>
        private void GenerateUnitList()
        {
            IDatabase<ConstructibleDefinition> constructibles = Databases.GetDatabase<ConstructibleDefinition>();
            List<string> nameList = new List<string>();
            foreach (ConstructibleDefinition constructibleDefinition in constructibles)
            {
                if (constructibleDefinition is UnitDefinition unitDefinition)
                {
                    if (unitDefinition.IsObsolete == false
                        && (unitDefinition is NavalTransportDefinition) == false)
                        nameList.Add(unitDefinition.name);
                }
            }
            nameList.Sort();

            this.unitList = new FilteredSelectionList();
            this.unitList.Names = nameList.ToArray();
        }

    }
}
