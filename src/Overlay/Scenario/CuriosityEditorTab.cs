/*
 * Scenario editor tab that places or removes curiosities by switching the presentation cursor,
 * with no empire required. On the first draw it builds a sorted, filterable list of non-obsolete
 * curiosity definition names. Each draw reads the current cursor to set the remove toggle and the
 * list selection. Ticking remove mode or picking a name switches to a remove cursor or to a create
 * cursor for that name, while unticking or clearing the selection calls Back on the current
 * cursor.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    public class CuriosityEditorTab : EditorTab
    {
        /// <summary>
        /// Stays null until the first Draw and is then built once, so the names are read from the
        /// database only that one time.
        /// </summary>
        private FilteredSelectionList curiosityList = null;

        public override String Name => "Curiosity";
        public override EmpireTypeFlags AllowedEmpireTypeFlags => EmpireTypeFlags.NoEmpire;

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

            if (curiosityList == null)
            {
                this.GenerateCuriosityList();
            }

            EditorCuriosityCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorCuriosityCursor;

            // Remove mode is read from the active cursor every draw rather than stored, so the
            // toggle follows cursor changes made elsewhere.
            Boolean isRemoveMode = (cursor != null && cursor.Operation == EditorCuriosityCursor.Operations.Remove);
            Boolean isRemoveModeChoice = GUILayout.Toggle(isRemoveMode, "Remove curiosity cursor");
            if (isRemoveModeChoice != isRemoveMode)
            {
                if (isRemoveModeChoice)
                {
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorCuriosityCursor(EditorCuriosityCursor.Operations.Remove, default(StaticString));
                }
                else
                {
                    // The toggle was on only because the cursor is a remove cursor, so cursor is
                    // set when it is turned off.
                    cursor.Back();
                }
            }
            GUILayout.Space(10f);


            String selectedCuriosityName = null;
            // Only a create-mode cursor gives the list a selection; any other cursor leaves it
            // unselected.
            if (cursor != null && cursor.Operation == EditorCuriosityCursor.Operations.Create)
            {
                selectedCuriosityName = cursor.CuriosityDefinitionName.ToString();
            }

            String newSelectedCuriosityName = this.curiosityList.Draw(selectedCuriosityName);
            // A returned name different from the cursor's means the selection changed this draw.
            // An empty name means it was cleared, which sends the cursor back and ends the draw.
            if (newSelectedCuriosityName != selectedCuriosityName)
            {
                if (String.IsNullOrEmpty(newSelectedCuriosityName))
                {
                    cursor.Back();
                    return;
                }

                Presentation.Presentation.PresentationCursorController.ChangeToEditorCuriosityCursor(EditorCuriosityCursor.Operations.Create, new StaticString(newSelectedCuriosityName));
            }
        }

        private void GenerateCuriosityList()
        {
            IDatabase<CollectibleDefinition> curiosityDatabase = Databases.GetDatabase<CollectibleDefinition>(false);

            List<String> curiosityDefNames = new List<String>();
            foreach (CollectibleDefinition collectibleDef in curiosityDatabase)
            {
                // Obsolete definitions and collectibles that are not CuriosityDefinition are
                // skipped; the remaining names are sorted alphabetically before being handed to
                // the list.
                if (collectibleDef.IsObsolete)
                    continue;

                CuriosityDefinition curiosityDef = collectibleDef as CuriosityDefinition;
                if (curiosityDef == null)
                    continue;
                
                curiosityDefNames.Add(curiosityDef.name);
            }
            curiosityDefNames.Sort();

            this.curiosityList = new FilteredSelectionList();
            this.curiosityList.Names = curiosityDefNames.ToArray();
        }
    }
}
