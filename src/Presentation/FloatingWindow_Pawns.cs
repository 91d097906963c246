/*
 * Shows, in a debug window, the live animator parameters of one pawn in the unit under the cursor.
 * ShowAnimDebugger takes the unit from a battle-unit cursor or, failing that, an army cursor. It
 * keeps the unit in a field, so the unit stays shown when the cursor moves elsewhere, and lets the
 * user cycle through its pawns with wrap-around. ShowOneAnimDebugger then looks up that pawn's
 * animation input and controller in the shared animation sequencer and prints each parameter
 * according to its type.
 */
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Options;
using System;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.Presentation
{

    public class FloatingWindow_Pawns : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        private int pawnIndex;
        private Vector2 statePosition;
        private Vector2 parametersPosition;
        /// <summary>
        /// The last selected unit; it is kept across GUI passes and replaced only when a
        /// battle-unit or army cursor yields one.
        /// </summary>
        private PresentationUnitHolder currentUnit;

        [SerializeField]
        private int propertiesPanelHeight = 200;

        /// <summary>
        /// Rich-text colours used in labels: light blue for parameter names, green for values.
        /// </summary>
        private static string titleColor = "#add8e6";
        private static string valueColor = "#00ff00";

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Width(386)))
            {
                if (Presentation.PresentationCursorController != null)
                {
                    ShowAnimDebugger();
                }
            }
        }

        private void ShowAnimDebugger()
        {
            BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
            if (battleUnitCursor != null && battleUnitCursor.BattleUnit != null)
            {
                currentUnit = battleUnitCursor.BattleUnit;
            }
            else
            {
                ArmyCursor armyCursor = Presentation.PresentationCursorController.CurrentCursor as ArmyCursor;
                if (armyCursor != null)
                {
                    PresentationUnitHolder presentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(armyCursor.EntityGUID);
                    if (presentationArmy != null)
                    {
                        currentUnit = presentationArmy;
                    }
                }
            }

            if (currentUnit == null)
            {
                return;
            }

            if (currentUnit.PresentationUnit == null)
            {
                return;
            }

            if (currentUnit.PresentationUnit.Pawns.Count <= 0)
            {
                return;
            }

            int pawnNb = currentUnit.PresentationUnit.Pawns.Count;
            // Resets the index when it falls out of range, for example after the unit loses pawns
            // or a different unit is selected.
            if (this.pawnIndex < 0 || this.pawnIndex >= pawnNb)
            {
                this.pawnIndex = 0;
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<", "PopupWindow.Button"))
            {
                // The buttons wrap around: < at index 0 goes to the last pawn, and > at the last
                // pawn goes back to 0.
                this.pawnIndex--;
                if (this.pawnIndex < 0)
                {
                    this.pawnIndex = pawnNb - 1;
                }
            }
            GUILayout.Label("Pawn [<color=" + valueColor + ">" + currentUnit.PresentationUnit.Pawns[pawnIndex].name + "]</color> / GUID[<color="+ valueColor +">" + currentUnit.SimulationEntityGuid.ToString() + "</color>]");
            if (GUILayout.Button(">", "PopupWindow.Button"))
            {
                this.pawnIndex++;
                if (this.pawnIndex == pawnNb)
                {
                    this.pawnIndex = 0;
                }
            }
            GUILayout.EndHorizontal();

            ShowOneAnimDebugger(currentUnit.PresentationUnit.Pawns[pawnIndex]);
        }

        private void ShowOneAnimDebugger(PresentationPawn pawn)
        {
            PawnAnimator animator = pawn.MainSubPawn.PawnAnimator;
            // These refs point straight into the sequencer's arrays, so the values shown are the
            // ones the sequencer holds now. The pawn's input index selects its input, and the
            // input in turn selects its controller.
            ref AnimationInput input = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[animator.AnimationInputIndex];
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[input.AnimatorControllerIndex];

            this.statePosition = GUILayout.BeginScrollView(this.statePosition, GUILayout.Height(80));
            GUILayout.Label($"Choregrapy[<color={valueColor}>{pawn.ChoreographyRole}</color>]/Fight[<color={valueColor}>{pawn.CurrentFightSequence}</color>]/Charging[<color={valueColor}>{pawn.IsCharging}</color>]");            
            GUILayout.EndScrollView();

            GUILayout.Label("Parameters:");
            parametersPosition = GUILayout.BeginScrollView(this.parametersPosition, GUILayout.Height(propertiesPanelHeight));
            // Parameter i of the controller is read from slot i of the input's values, which are
            // all stored as floats.
            for (int i=0; i < animatorController.AllParameters.Length; i++)
            {
                ref AnimatorParameter parameter = ref animatorController.AllParameters[i];

                GUILayout.BeginHorizontal();
                GUILayout.Label($"<color={titleColor}>{parameter.ParameterName}</color>", GUILayout.Width(250));
                switch (parameter.ParameterType)
                {
                    case AnimatorParameterType.Float:
                        GUILayout.Label($"<color={valueColor}>{input.ParameterValues[i]}</color>", GUILayout.Width(86));
                        break;

                    case AnimatorParameterType.Int:
                        // An int is truncated from its stored float, while bools and triggers
                        // count as true when the value is above zero.
                        GUILayout.Label($"<color={valueColor}>{(int)input.ParameterValues[i]}</color>", GUILayout.Width(86));
                        break;

                    case AnimatorParameterType.Bool:
                        GUILayout.Label($"<color={valueColor}>{input.ParameterValues[i] > 0.0f}</color>", GUILayout.Width(86));
                        break;

                    case AnimatorParameterType.Trigger:
                        GUILayout.Label($"<color={valueColor}>{input.ParameterValues[i] > 0.0f}</color>", GUILayout.Width(86));
                        break;

                    default:
                        // Any other parameter type throws, which ends this draw pass.
                        throw new ArgumentOutOfRangeException();
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }


    }
}
