/*
 * Draws the minor-faction panel of the scenario editor, where the user sets the placement cursor
 * to remove minor factions, place a human faction or place an animal unit. A toggle drives the
 * remove cursor, and a toolbar chooses between the Human and Animal lists. Each list reads the
 * current placement cursor to show its selection, then replaces that cursor or backs out of it
 * when the selection changes. Opening a list while the cursor is creating the other kind backs the
 * cursor out, so only the visible list drives creation. Both lists are built from the definition
 * databases when first shown and then reused.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    public class MinorFactionEditorTab : EditorTab
    {
        /// <summary>
        /// The order of the members sets the toolbar order: the constructor takes their names for
        /// the buttons, and Draw casts the selected index back to this enum.
        /// </summary>
        enum MinorFactionTypeTabs
        {
            Human,
            Animal
        }

        private string[] minorFactionTypeTabsNames;
        private MinorFactionTypeTabs currentMinorFactionTypeTab;

        /// <summary>
        /// Built on first display of the Human tab and reused afterwards.
        /// </summary>
        private FilteredSelectionList humanFactionList;

        // Animal
        private FilteredSelectionList animalFactionList;

        /// <summary>
        /// The two unit families that mark a unit definition as an animal for the Animal list.
        /// </summary>
        readonly StaticString peacefulAnimalFamilyName = new StaticString("UnitFamily_PeacefulAnimal");
        readonly StaticString violentAnimalFamilyName = new StaticString("UnitFamily_ViolentAnimal");


        public MinorFactionEditorTab()
        {
            this.minorFactionTypeTabsNames = Enum.GetNames(typeof(MinorFactionTypeTabs));
        }

        public override string Name
        {
            get { return "Minor Faction"; }
        }

        public override EmpireTypeFlags AllowedEmpireTypeFlags
        {
            get { return EmpireTypeFlags.MajorEmpire | EmpireTypeFlags.MinorEmpire; }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Draw()
        {
            base.Draw();

            // Remove mode
            EditorMinorFactionPlacementCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorMinorFactionPlacementCursor;
            // The toggle reflects the cursor itself rather than a stored flag, so it is on
            // whenever a remove cursor is active, however that cursor was entered.
            bool wasRemoveEnabled = cursor != null && cursor.Operation == EditorMinorFactionPlacementCursor.Operations.Remove;
            bool isRemoveEnabled = GUILayout.Toggle(wasRemoveEnabled, "Remove minor faction cursor");
            if (isRemoveEnabled != wasRemoveEnabled)
            {
                // Turning the toggle on switches to the remove cursor; turning it off backs out of
                // that cursor.
                if(isRemoveEnabled)
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorMinorFactionPlacementCursor(EditorMinorFactionPlacementCursor.Operations.Remove);
                else
                    cursor.Back();
            }

            // Tab
            GUILayout.Space(10.0f);
            // The selected index is cast straight back to the enum, which relies on the button
            // names coming from the same enum.
            currentMinorFactionTypeTab = (MinorFactionTypeTabs)GUILayout.Toolbar((int)currentMinorFactionTypeTab, minorFactionTypeTabsNames, "PopupWindow.ToolbarButton");

            switch (currentMinorFactionTypeTab)
            {
                case MinorFactionTypeTabs.Human:
                    this.DrawHumanFactionList();
                    break;
                case MinorFactionTypeTabs.Animal:
                    this.DrawAnimalFactionList();
                    break;
                default:
                    // Reached only if the index matches no member.
                    throw new NotImplementedException();
            }
        }

        // Human
        private void DrawHumanFactionList()
        {
            if (humanFactionList == null)
                GenerateHumanFactionList();

            string currentDefinitionName = null;
            EditorMinorFactionPlacementCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorMinorFactionPlacementCursor;
            if (cursor != null)
            {
                // A remove cursor leaves the selection empty. An animal-creation cursor is backed
                // out because this list cannot show it.
                if (cursor.Operation == EditorMinorFactionPlacementCursor.Operations.CreateHuman)
                    currentDefinitionName = cursor.DefinitionName.ToString();
                else if (cursor.Operation == EditorMinorFactionPlacementCursor.Operations.CreateAnimal)
                    cursor.Back();
            }

            string definitionName = this.humanFactionList.Draw(currentDefinitionName);
            if (definitionName != currentDefinitionName)
            {
                // Clearing the selection backs out of the cursor; picking a name opens a
                // human-creation cursor for that faction.
                if (string.IsNullOrEmpty(definitionName))
                    cursor.Back();
                else
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorMinorFactionPlacementCursor(EditorMinorFactionPlacementCursor.Operations.CreateHuman, new StaticString(definitionName));
            }
        }


        // Animal
        private void DrawAnimalFactionList()
        {
            if (animalFactionList == null)
                GenerateAnimalFactionList();

            string currentDefinitionName = null;
            EditorMinorFactionPlacementCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorMinorFactionPlacementCursor;
            if (cursor != null)
            {
                // Mirrors the Human list: a human-creation cursor is backed out, and an
                // animal-creation cursor supplies the current selection.
                if (cursor.Operation == EditorMinorFactionPlacementCursor.Operations.CreateHuman)
                    cursor.Back();
                else if (cursor.Operation == EditorMinorFactionPlacementCursor.Operations.CreateAnimal)
                    currentDefinitionName = cursor.DefinitionName.ToString();
            }

            string definitionName = this.animalFactionList.Draw(currentDefinitionName);
            if (definitionName != currentDefinitionName)
            {
                // Clearing the selection backs out of the cursor; picking a name opens an
                // animal-creation cursor for that unit.
                if (string.IsNullOrEmpty(definitionName))
                    cursor.Back();
                else
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorMinorFactionPlacementCursor(EditorMinorFactionPlacementCursor.Operations.CreateAnimal, new StaticString(definitionName));
            }
        }

        private void GenerateHumanFactionList()
        {
            IDatabase<FactionDefinition> factions = Databases.GetDatabase<FactionDefinition>();
            List<string> nameList = new List<string>();
            foreach (FactionDefinition factionDefinition in factions)
            {
                // Factions of type Minor and type Abomination both go into the Human list.
                if(factionDefinition.FactionType == FactionTypes.Minor || factionDefinition.FactionType == FactionTypes.Abomination)
                    nameList.Add(factionDefinition.name);
            }
            nameList.Sort();

            this.humanFactionList = new FilteredSelectionList();
            this.humanFactionList.Names = nameList.ToArray();
        }

        private void GenerateAnimalFactionList()
        {
            IDatabase<ConstructibleDefinition> constructibles = Databases.GetDatabase<ConstructibleDefinition>();
            List<string> nameList = new List<string>();
            foreach (ConstructibleDefinition constructibleDefinition in constructibles)
            {
                // Obsolete constructibles are skipped before the unit check.
                if(constructibleDefinition.IsObsolete)
                    continue;

                if (constructibleDefinition is UnitDefinition unitDefinition)
                {
                    // A unit qualifies only if its Family equals one of the two animal family
                    // names; other units are left out.
                    if (unitDefinition.Family == this.peacefulAnimalFamilyName || unitDefinition.Family == this.violentAnimalFamilyName)
                        nameList.Add(unitDefinition.name);
                }
            }
            nameList.Sort();

            this.animalFactionList = new FilteredSelectionList();
            this.animalFactionList.Names = nameList.ToArray();
        }

    }
}
