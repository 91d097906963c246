/*
 * Points the camera at the target tile of one nuclear air strike, using the strike named by the
 * sequence's additional-data entry at AdditionalDataIndex. If the lookup fails, OnActionStart logs
 * an error and returns with the camera unchanged. If the target tile is not visible to the local
 * player, it ends the action at once instead. The update, end and stop hooks do nothing.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_ShowNuclearTarget : CameraSequenceActionProgress<CameraSequenceAction_ShowNuclearTarget>
    {
        protected override void OnActionStart()
        {
            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex];

            // AdditionalDataIndex is the shared index that Initialize in CameraSequenceExecuter
            // resets to 0, so by default this reads the first additional-data entry.
            int additionalIndex = AdditionalDataIndex;
            ulong airStrikeGuid = cameraSequenceInfo.CameraSequenceAdditionalDatas[additionalIndex].AdditionalGUID;
            if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGuid, out PresentationAirStrike presentationAirStrike))
            {
                Diagnostics.LogError($"[CameraSequence] ShowNuclearTarget failed to get AirStrike #{airStrikeGuid}");
                return;
            }

            // Focus camera on target
            if (!Presentation.PresentationVisibilityController.IsTileVisible(presentationAirStrike.TargetPosition))
            {
                // Reset progress to make action end immediately
                this.Progress = 0f;
                return;
            }

            float zoomDamping = Presentation.PresentationCameraController.ZoomDampingDuration;
            // The lerp argument is the zoom duration divided by the camera's damping duration; for
            // example, ZoomDuration 2 with ZoomDampingDuration 0.5 passes 4 to FocusCameraAt.
            float camLerpDuration = action.ZoomDuration / zoomDamping;
            Presentation.PresentationCameraController.FocusCameraAt(presentationAirStrike.TargetPosition, action.PosOnScreen, action.ZoomLevel, camLerpDuration);
        }

        protected override void OnActionUpdate()
        {

        }

        protected override void OnActionEnd()
        {

        }

        protected override void OnActionStop()
        {

        }
    }
}
