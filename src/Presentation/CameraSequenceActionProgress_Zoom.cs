/*
 * Zooms the camera in one of four ways, chosen by the action's FocusTarget. It can zoom around the
 * current screen centre, onto the local empire's capital, or onto the attacker or the target tile
 * of the sequence's first air strike. All the work is in OnActionStart, which passes ZoomDuration
 * divided by the camera's ZoomDampingDuration as the lerp argument. A FocusTarget value not listed
 * in the switch moves nothing.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_Zoom : CameraSequenceActionProgress<CameraSequenceAction_Zoom>
    {
        protected override void OnActionStart()
        {
            float zoomDamping = Presentation.PresentationCameraController.ZoomDampingDuration;
            float camLerpDuration = action.ZoomDuration / zoomDamping;
            int capitalTileIndex = -1;
            // The capital, attacker and target cases place their point at the action's configured
            // screen position; only CenterOfScreen replaces it with (0.5, 0.5).
            Vector2 posOnScreen = action.PosOnScreen;
            switch (action.FocusTarget)
            {
                case CameraSequenceAction_Zoom.FocusTargetType.CenterOfScreen:
                    posOnScreen = new Vector2(0.5f, 0.5f);
                    // Focusing on the point already under the screen centre keeps the view in
                    // place while the zoom level changes.
                    Vector3 screenCenterWorld = Presentation.PresentationCameraController.GetUnityWorldPositionUnderScreenPosition(posOnScreen);
                    Presentation.PresentationCameraController.FocusCameraAt(screenCenterWorld, posOnScreen, action.ZoomLevel, camLerpDuration);
                    break;
                case CameraSequenceAction_Zoom.FocusTargetType.Capital:
                    // The scan walks SettlementInfo in array order, skipping slots with a negative
                    // PoolAllocationIndex and settlements of other empires; the first capital
                    // found wins.
                    int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                    SettlementInfo[] settlementArray = (SettlementInfo[])Snapshots.GameSnapshot.PresentationData.SettlementInfo;
                    for (int i=0; i < settlementArray.Length; i++)
                    {
                        ref SettlementInfo settlementInfo = ref settlementArray[i];
                        if (settlementInfo.PoolAllocationIndex < 0)
                        {
                            continue;
                        }

                        if (settlementInfo.EmpireIndex != empireIndex)
                        {
                            continue;
                        }

                        // 국가의 수도를 찾아서 이동
                        if (settlementInfo.IsCapital)
                        {
                            capitalTileIndex = settlementArray[i].TileIndex;
                            break;
                        }
                    }

                    // capitalTileIndex stays -1 when no settlement of the local empire is a
                    // capital; only a warning is logged and the camera does not move.
                    if (capitalTileIndex != -1)
                    {
                        Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(capitalTileIndex), posOnScreen, action.ZoomLevel, camLerpDuration);
                    }
                    else
                    {
                        Diagnostics.LogWarning("[CameraSequenceAction] Focus on Capital did not find any valid settlement");
                    }
                    break;

                case CameraSequenceAction_Zoom.FocusTargetType.AttackerPosition:
                    {
                        // Both air-strike cases read entry 0 of the additional data rather than
                        // AdditionalDataIndex, so in a sequence with several strikes they use the
                        // first one.
                        int additionalIndex = 0;
                        ulong nuclearPreparationCmdId = Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex].CameraSequenceAdditionalDatas[additionalIndex].AdditionalGUID;
                        PresentationAirStrike presentationAirStrike = null;
                        if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(nuclearPreparationCmdId, out presentationAirStrike))
                        {
                            Diagnostics.LogError($"[CameraSequence] Zoom on NuclearPreparation failed to get AirStrike #{nuclearPreparationCmdId}");
                            // A failed lookup only leaves the switch; Progress is not reset, so
                            // the action keeps its timing with the camera unchanged.
                            break;
                        }

                        // Focus camera on trajectory start point
                        if (!Presentation.PresentationVisibilityController.IsTileVisible(presentationAirStrike.AttackerPosition))
                        {
                            // Reset progress to make action end immediately
                            this.Progress = 0f;
                            break;
                        }

                        // The attacker tile is focused only after the visibility check above has
                        // passed.
                        Presentation.PresentationCameraController.FocusCameraAt(presentationAirStrike.AttackerPosition, posOnScreen, action.ZoomLevel, camLerpDuration);
                        break;
                    }
                case CameraSequenceAction_Zoom.FocusTargetType.TargetPosition:
                    {
                        int additionalIndex = 0;
                        ulong nuclearPreparationCmdId = Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[infoIndex].CameraSequenceAdditionalDatas[additionalIndex].AdditionalGUID;
                        PresentationAirStrike presentationAirStrike = null;
                        if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(nuclearPreparationCmdId, out presentationAirStrike))
                        {
                            Diagnostics.LogError($"[CameraSequence] Zoom on NuclearTarget failed to get AirStrike #{nuclearPreparationCmdId}");
                            break;
                        }

                        // The target tile is focused with no visibility check, unlike the attacker
                        // case.
                        Presentation.PresentationCameraController.FocusCameraAt(presentationAirStrike.TargetPosition, posOnScreen, action.ZoomLevel, camLerpDuration);
                        break;
                    }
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

        }
    }
}
