/*
 * Editor tab that drives an exploration-painting cursor for the selected major empire. Draw edits
 * a radius kept in cursorRadius and copies it into the active EditorVisionCursor. Two toggles
 * switch the presentation cursor controller between that cursor in add mode, in remove mode, or
 * back to the default cursor. Toggle states are read from the current cursor each frame, so the
 * tab holds no mode of its own. OnEmpireIndexChanged points an active cursor at the new empire.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
    public class VisionEditorTab : EditorTab
    {
        // Methods
        public VisionEditorTab()
        {
        }

        public override void Draw()
        {
            base.Draw();
            // This is null when some other kind of cursor is active; then both toggles show off
            // and only cursorRadius can change.
            EditorVisionCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorVisionCursor;
            string cursorRadiusString = this.cursorRadius.ToString();
            string newString = GUILayout.TextField(cursorRadiusString);
            // The text is parsed only after an edit. Text that does not parse gives 0, and the
            // result is clamped to 0..10, so typing "25" stores 10.
            if (newString != cursorRadiusString)
            {
                int resultValue = 0;
                int.TryParse(newString, out resultValue);
                resultValue = Mathf.Clamp(resultValue, 0, 10);
                // The field and the cursor are updated only when the clamped value actually
                // differs.
                if (resultValue != this.cursorRadius)
                {
                    this.cursorRadius = resultValue;
                    if (cursor != null)
                    {
                        cursor.Radius = resultValue;
                    }
                }
            }

            // Each toggle shows the live cursor's mode: "Add" is on when the cursor sets
            // exploration, "Remove" is on when it clears it.
            bool state = (cursor != null && cursor.SetExploration);
            bool newState = GUILayout.Toggle(state, "Add exploration");
            if (newState != state)
            {
                if (newState)
                {
                    // The new cursor is created with the current radius so that it matches the
                    // text field.
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorVisionCursor(this.empireIndex, true, this.cursorRadius);
                }
                else
                {
                    // Unticking the toggle that is currently on returns to the default cursor.
                    Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
                }
            }

            state = (cursor != null && !cursor.SetExploration);
            newState = GUILayout.Toggle(state, "Remove exploration");
            if (newState != state)
            {
                if (newState)
                {
                    Presentation.Presentation.PresentationCursorController.ChangeToEditorVisionCursor(this.empireIndex, false, this.cursorRadius);
                }
                else
                {
                    Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
                }
            }
        }

        protected override void OnEmpireIndexChanged()
        {
            base.OnEmpireIndexChanged();
            EditorVisionCursor cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorVisionCursor;
            if (cursor != null)
            {
                // Keeps an active cursor painting for the newly selected empire rather than the
                // previous one.
                cursor.EmpireIndex = this.empireIndex;
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Stop()
        {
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
                return "Vision";
            }
        }

        // Fields
        private int cursorRadius = 2;
    }
}
