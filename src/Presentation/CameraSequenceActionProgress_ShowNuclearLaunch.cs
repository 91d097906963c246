/*
 * Starts the launch stage of nuclear strikes in a camera sequence. OnActionStart walks every
 * additional data entry of the sequence from the first and starts a warm-up feedback on each air
 * strike's target tile. It focuses the camera on the first attacker whose tile is visible, and
 * every other air strike skips its missile take-off. OnActionStop stops the warm-up feedbacks.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_ShowNuclearLaunch : CameraSequenceActionProgress<CameraSequenceAction_ShowNuclearLaunch>
    {
        static StaticString nuclearStrikeWarmUpFeedbackName = new StaticString("NuclearStrikeWarmUp_Feedback");

        /// <summary>
        /// Feedback handles, one per additional data entry; the array grows when a sequence has
        /// more than five entries.
        /// </summary>
        int[] nuclearStrikeFeedback = new int[5];
        int nuclearStrikeFeedbackCount = 0;

        protected override void OnActionStart()
        {
            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[this.infoIndex];
            PresentationAirStrike presentationAirStrike = null;
            bool focusLaunched = false;
            // Reads all entries from index 0, not from the shared AdditionalDataIndex.
            var count = cameraSequenceInfo.CameraSequenceAdditionalDatas.Count;
            if (this.nuclearStrikeFeedback.Length < count)
                Array.Resize(ref this.nuclearStrikeFeedback, count);
            this.nuclearStrikeFeedbackCount = count;
            for (int i = 0; i < count; i++)
            {
                ulong airStrikeGUID = cameraSequenceInfo.CameraSequenceAdditionalDatas[i].AdditionalGUID;
                if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike((SimulationEntityGUID)airStrikeGUID, out presentationAirStrike))
                {
                    Diagnostics.LogError(string.Format("[CameraSequence] ShowNuclearTrajectory failed to get AirStrike #{0}", airStrikeGUID));
                }
                else
                {
                    this.nuclearStrikeFeedback[i] = Presentation.PresentationTileFeedbackController.StartFeedback(presentationAirStrike.TargetPosition.ToTileIndex(), 0f, ref nuclearStrikeWarmUpFeedbackName, PresentationEntityLevelBuildEnums.TileFeedback.NuclearStrikeWarmUp, PresentationTileFeedbackController.OptionsEnum.None, 0);

                    // Only the first visible attacker gets the camera; strikes handled after it,
                    // and any whose attacker tile is hidden, go to SkipMissileTakeOff.
                    if (!focusLaunched && Presentation.PresentationVisibilityController.IsTileVisible(presentationAirStrike.AttackerPosition))
                    {
                        focusLaunched = true;
                        float focusDampingDuration = Presentation.PresentationCameraController.ZoomDampingDuration;
                        // Expresses the zoom time in units of the camera's zoom damping duration;
                        // e.g. ZoomDuration 2 and ZoomDampingDuration 0.5 give 4.
                        float dampingTime = action.ZoomDuration / focusDampingDuration;
                        Presentation.PresentationCameraController.FocusCameraAt(presentationAirStrike.AttackerPosition, action.PosOnScreen, action.ZoomLevel, dampingTime);
                    }
                    else
                    {
                        presentationAirStrike.SkipMissileTakeOff();
                    }
                }
            }

            // With no visible attacker the camera is not moved and Progress is cleared at once.
            if (!focusLaunched)
            {
                Progress = 0f;
            }
        }

        protected override void OnActionUpdate()
        {
        }

        protected override void OnActionEnd()
        {
        }

        protected override void OnActionStop()
        {
            int nuclearFeedbackCount = this.nuclearStrikeFeedbackCount;
            // Stops each warm-up feedback by its stored handle, then any still running under the
            // shared name.
            for (int i = 0; i < nuclearFeedbackCount; i++)
            {
                Presentation.PresentationTileFeedbackController.StopFeedback(ref this.nuclearStrikeFeedback[i]);
            }
            Presentation.PresentationTileFeedbackController.Stop(ref nuclearStrikeWarmUpFeedbackName);
        }
    }
}
