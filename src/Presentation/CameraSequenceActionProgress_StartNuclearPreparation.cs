/*
 * Starts the nuclear-preparation presentation of the air strike named by the sequence's
 * additional-data entry at AdditionalDataIndex. All of the work happens in OnActionStart, and the
 * other hooks are empty.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_StartNuclearPreparation : CameraSequenceActionProgress<CameraSequenceAction_StartNuclearPreparation>
    {
        protected override void OnActionStart()
        {
            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex];

            int additionalIndex = AdditionalDataIndex;
            ulong airStrikeGuid = cameraSequenceInfo.CameraSequenceAdditionalDatas[additionalIndex].AdditionalGUID;

            PresentationAirStrike presentationAirStrike = null;
            // If the lookup fails, an error is logged and nothing is started; unlike the
            // visibility checks in other actions, Progress is left unchanged here.
            if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGuid, out presentationAirStrike))
            {
                Diagnostics.LogError($"[CameraSequence] StartNuclearPreparation failed to get AirStrike #{airStrikeGuid}");
                return;
            }

            // Presentation state changes only through this call on the looked-up strike.
            presentationAirStrike.StartNuclearPreparation();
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
