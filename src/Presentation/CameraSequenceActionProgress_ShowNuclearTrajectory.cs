/*
 * Draws one curved world-space line from attacker to target for each nuclear air strike listed in
 * the sequence's additional data, then reveals them all at once after the zoom time has passed.
 * OnActionStart clears the shared LinesAdder and adds a line with a start and end step for each
 * strike whose attacker tile is visible. It records the returned line indexes and zooms around
 * whatever lies under the screen centre. OnActionUpdate calls Apply once, and OnActionEnd hides
 * every recorded line and forgets them.
 */
using System;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_ShowNuclearTrajectory : CameraSequenceActionProgress<CameraSequenceAction_ShowNuclearTrajectory>
    {
        /// <summary>
        /// Stays true until ShowTrajectories has run or OnActionStart found no line to add; since
        /// the executer creates a fresh instance per sequence, Apply runs at most once per
        /// instance.
        /// </summary>
        private bool showTrajectories = true;
        /// <summary>
        /// Only the first lineIndexCount slots of lineIndexes are meaningful; they hold the
        /// LinesAdder indexes that OnActionEnd must hide.
        /// </summary>
        private int lineIndexCount = 0;
        private int[] lineIndexes = new int[5];

        protected override void OnActionStart()
        {
            // Clearing first leaves only this action's lines pending in the adder when Apply is
            // later called.
            Presentation.PresentationCameraSequenceController.LinesAdder.Clear();
            int lineStyleIndex = Presentation.PresentationCameraSequenceController.GetLineStyleIndex(PresentationCameraSequenceController.CameraSequenceLineType.NuclearStrikeTrajectory);
            // A missing style is only warned about: the loop still runs and logs failed lookups,
            // but no lines are added, so lineIndexCount stays 0 and nothing is ever applied.
            if (lineStyleIndex == -1)
            {
                Diagnostics.LogWarning($"Could not find a line style corresponding to line type [{PresentationCameraSequenceController.CameraSequenceLineType.NuclearStrikeTrajectory}]");
            }

            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex];
            int trajectoryCount = cameraSequenceInfo.CameraSequenceAdditionalDatas.Count;
            for (int i = 0; i < trajectoryCount; ++i)
            {
                ulong airStrikeGuid = cameraSequenceInfo.CameraSequenceAdditionalDatas[i].AdditionalGUID;
                if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGuid, out PresentationAirStrike presentationAirStrike))
                {
                    Diagnostics.LogError($"[CameraSequence] ShowNuclearTrajectory failed to get AirStrike #{airStrikeGuid}");
                    continue;
                }

                // Strikes launched from tiles the local player cannot see get no line, and their
                // index is not recorded.
                if (lineStyleIndex != -1 && Presentation.PresentationVisibilityController.IsTileVisible(presentationAirStrike.AttackerPosition))
                {
                    WorldSpaceLinesWithSteps.Line line = new WorldSpaceLinesWithSteps.Line
                    {
                        Color = Color.black,
                        GlowColor = Color.black,
                        IsVisible = true,
                        WasVisible = false,
                        StyleIndex = lineStyleIndex
                    };
                    int lineIndex = Presentation.PresentationCameraSequenceController.LinesAdder.AddLine(ref line);

                    // Both endpoints come from the strike's tile positions; the true argument to
                    // ToVector3 is passed for both.
                    Vector3 start = presentationAirStrike.AttackerPosition.ToVector3(true);
                    Vector3 end = presentationAirStrike.TargetPosition.ToVector3(true);

                    Vector3 diff = end - start;
                    // Perpendicular vector in the horizontal plane
                    Vector3 perpendicularDir = new Vector3(-diff.z, 0, diff.x);

                    // Apply curvature with perpendicular vector
                    float curveCyrotor = Presentation.PresentationCameraSequenceController.CameraSequenceLineStyleLineStyles[lineStyleIndex].LineCurve;
                    // Worked example: with diff (4, 0, 0), perpendicular (0, 0, 4) and curve 1,
                    // the start tangent is normalize(-4, 0, 4), about (-0.71, 0, 0.71).
                    WorldSpaceLinesWithSteps.Step step = new WorldSpaceLinesWithSteps.Step
                    {
                        LineIndex = lineIndex,
                        WidthFactor = 1f,
                        Tangent = (-diff + perpendicularDir * curveCyrotor).normalized,
                        Position = start,
                        ApplySecondStyle = false,
                        SecondStyleIndex = 0u
                    };
                    Presentation.PresentationCameraSequenceController.LinesAdder.AddStep(ref step);

                    // The same step is reused for the end point, keeping LineIndex and the style
                    // fields and overwriting only Position and Tangent; the end tangent for the
                    // example above is about (0.71, 0, 0.71).
                    step.Position = end;
                    step.Tangent = (diff + perpendicularDir * curveCyrotor).normalized;
                    Presentation.PresentationCameraSequenceController.LinesAdder.AddStep(ref step);

                    // The index buffer doubles when full, so it grows from 5 to 10 to 20 slots.
                    if (lineIndexes.Length <= lineIndexCount)
                    {
                        Array.Resize(ref lineIndexes, lineIndexCount * 2);
                    }
                    lineIndexes[lineIndexCount] = lineIndex;
                    ++lineIndexCount;
                }
            }

            float zoomDamping = Presentation.PresentationCameraController.ZoomDampingDuration;
            float camLerpDuration = action.ZoomDuration / zoomDamping;
            // Focusing on the world point already under the screen centre, at the screen centre,
            // changes the zoom without panning the view.
            var posOnScreen = new Vector2(0.5f, 0.5f);
            Vector3 screenCenterWorld = Presentation.PresentationCameraController.GetUnityWorldPositionUnderScreenPosition(posOnScreen);
            Presentation.PresentationCameraController.FocusCameraAt(screenCenterWorld, posOnScreen, action.ZoomLevel, camLerpDuration);

            // With no line added, the update never calls Apply.
            if (lineIndexCount == 0)
            {
                showTrajectories = false;
            }
        }

        protected override void OnActionUpdate()
        {
            // The trajectories are applied on the first update in which Duration minus Progress is
            // at least ZoomDuration, and showTrajectories then blocks any further call.
            if (showTrajectories && ((CameraSequenceAction)action).Duration - this.Progress >= action.ZoomDuration)
            {
                ShowTrajectories();
            }
        }

        protected override void OnActionEnd()
        {
            // Each recorded line is hidden, then the count is reset so a second end call hides
            // nothing again.
            if (lineIndexCount != 0)
            {
                for (int i = 0; i < lineIndexCount; ++i)
                {
                    int lineIndex = lineIndexes[i];
                    Presentation.PresentationCameraSequenceController.LinesAdder.SetLineVisibility(lineIndex, false);
                }
            }
            lineIndexCount = 0;
        }

        protected override void OnActionStop()
        {

        }

        private void ShowTrajectories()
        {
            // Apply pushes the lines and steps added in OnActionStart; showTrajectories is then
            // cleared so this happens only once.
            Presentation.PresentationCameraSequenceController.LinesAdder.Apply();
            showTrajectories = false;
        }
    }
}
