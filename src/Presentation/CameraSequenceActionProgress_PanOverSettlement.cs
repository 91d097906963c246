/*
 * Pans the camera across the local empire's capital at the start of a camera sequence, and
 * refreshes the capital's districts as the camera passes them. OnActionStart finds the capital and
 * collects its allocated districts into WorkingPoolIndexList. It sorts them along the pan axis and
 * snaps the camera to a start point offset from the main city borough. OnActionUpdate waits for
 * WaitAtStart and for the first focus to settle, then launches a second, damped focus toward an
 * end point on the opposite side. From then on, each frame it updates and drops the districts the
 * camera has reached. OnActionStop updates any districts still listed.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_PanOverSettlement : CameraSequenceActionProgress<CameraSequenceAction_PanOverSettlement>
    {
        /// <summary>
        /// Index into the snapshot's SettlementInfo array of the local capital, or -1 when
        /// GetSettlement finds none; in that case OnActionStart goes straight to the reveal phase
        /// with an empty list.
        /// </summary>
        public int SettlementInfoIndex;
        /// <summary>
        /// Indices into the DistrictInfo array of the capital's districts still waiting to be
        /// refreshed. Entries are removed when they are revealed, when they stop being allocated,
        /// or in OnActionStop.
        /// </summary>
        public List<int> WorkingPoolIndexList = new List<int>();
        /// <summary>
        /// False while waiting to launch the second focus; OnActionUpdate uses it to switch from
        /// the waiting phase to the reveal phase.
        /// </summary>
        public bool SecondFocusLaunched;
        /// <summary>
        /// Seconds left before the second focus may start; it is seeded from WaitAtStart and
        /// counted down each frame.
        /// </summary>
        public float SecondFocusDelay;

        Transform cameraTransform;

        protected override void OnActionStart()
        {
            this.cameraTransform = Presentation.PresentationCameraSequenceController.CameraTransform;
            this.GetSettlement();
            // Cleared before the early return, so a run without a capital has nothing to reveal
            // and nothing to update in OnActionStop.
            this.WorkingPoolIndexList.Clear();
            if (this.SettlementInfoIndex < 0)
            {
                // Marking the second focus as launched sends OnActionUpdate straight to the reveal
                // loop, which does nothing on the empty list.
                this.SecondFocusLaunched = true;
                return;
            }
            ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo[this.SettlementInfoIndex];
            DistrictInfo[] districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
            for (int i = 0; i < districtInfo.Length; i++)
            {
                ref DistrictInfo currentDistrictInfo = ref districtInfo[i];
                // A district belongs to the capital when it is allocated, has a pool slot and
                // carries the settlement's simulation GUID.
                if (currentDistrictInfo.IsAllocated && currentDistrictInfo.PoolAllocationIndex >= 0 && currentDistrictInfo.SettlementSimulationEntityGUID == settlementInfo.SimulationEntityGUID)
                    this.WorkingPoolIndexList.Add(i);
            }
            Vector3 panOffset = Vector3.zero;
            switch (this.action.PanType)
            {
                case CameraSequencePanType.RightToLeft:
                    // RightToLeft sorting puts eastern districts first, and the start offset moves
                    // the camera TileBefore tiles toward +x; e.g. TileBefore 3 places the first
                    // focus three tile widths to the right of the main borough.
                    this.WorkingPoolIndexList.Sort(new Comparison<int>(this.RightToLeft));
                    panOffset.x += (float)this.action.TileBefore * TerrainHexagonMath.TerrainUniformScale;
                    break;
                case CameraSequencePanType.LeftToRight:
                    // Mirror of the right-to-left case: western districts come first and the start
                    // point is TileBefore tiles toward -x.
                    this.WorkingPoolIndexList.Sort(new Comparison<int>(this.LeftToRight));
                    panOffset.x -= (float)this.action.TileBefore * TerrainHexagonMath.TerrainUniformScale;
                    break;
                case CameraSequencePanType.TopDown:
                // Vertical and on-settlement pans keep the list unsorted and use no offset.
                case CameraSequencePanType.DownUp:
                case CameraSequencePanType.OnSettlement:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            int mainBoroughTileIndex = -1;
            int j = 0;
            int count = this.WorkingPoolIndexList.Count;
            // Takes the first main city borough in sorted order; if none is listed,
            // mainBoroughTileIndex stays -1 and is passed on as is.
            while (j < count)
            {
                int index = this.WorkingPoolIndexList[j];
                ref DistrictInfo currentDistrictInfo = ref districtInfo[index];
                if (currentDistrictInfo.DistrictType == DistrictTypes.City && currentDistrictInfo.IsMainBorough)
                {
                    mainBoroughTileIndex = currentDistrictInfo.TileIndex;
                    break;
                }
                j++;
            }
            Vector3 firstFocusPosition = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(mainBoroughTileIndex, true);
            firstFocusPosition += panOffset;
            // The last argument is 0 here, while the second focus in OnActionUpdate passes a
            // computed value.
            Presentation.PresentationCameraController.FocusCameraAt(firstFocusPosition, this.action.PosOnScreen, this.action.ZoomLevel, 0f);
            this.SecondFocusLaunched = false;
            this.SecondFocusDelay = this.action.WaitAtStart;
        }

        protected override void OnActionUpdate()
        {
            DistrictInfo[] districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
            if (!this.SecondFocusLaunched)
            {
                // The delay keeps counting while the camera is still focusing, so the second focus
                // starts once both the wait and the first focus are over, whichever ends later.
                this.SecondFocusDelay -= Time.deltaTime;
                if (!Presentation.PresentationCameraController.IsFocusing() && this.SecondFocusDelay <= 0f)
                {
                    int mainBoroughTileIndex = -1;
                    // Scans from the end of the sorted list for a main city borough; with a single
                    // such district both focuses aim at the same tile, and the pan comes from the
                    // two offsets alone.
                    for (int i = this.WorkingPoolIndexList.Count - 1; i >= 0; i--)
                    {
                        int index = this.WorkingPoolIndexList[i];
                        ref DistrictInfo currentDistrictInfo = ref districtInfo[index];
                        if (currentDistrictInfo.DistrictType == DistrictTypes.City && currentDistrictInfo.IsMainBorough)
                        {
                            mainBoroughTileIndex = currentDistrictInfo.TileIndex;
                            break;
                        }
                    }
                    Vector3 secondFocusPosition = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(mainBoroughTileIndex, true);
                    Vector3 panOffset = Vector3.zero;
                    switch (this.action.PanType)
                    {
                        case CameraSequencePanType.RightToLeft:
                            // Ends a right-to-left pan TileAfter tiles toward -x, on the side
                            // opposite the start offset; e.g. TileBefore 3 and TileAfter 2 move
                            // the camera five tile widths from right to left.
                            panOffset.x -= (float)this.action.TileAfter * TerrainHexagonMath.TerrainUniformScale;
                            break;
                        case CameraSequencePanType.LeftToRight:
                            panOffset.x += (float)this.action.TileAfter * TerrainHexagonMath.TerrainUniformScale;
                            break;
                        case CameraSequencePanType.TopDown:
                        case CameraSequencePanType.DownUp:
                        case CameraSequencePanType.OnSettlement:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    secondFocusPosition += panOffset;
                    float focusDampingDuration = Presentation.PresentationCameraController.FocusDampingDuration;
                    // Expresses the time left after the wait in units of the camera's focus
                    // damping duration; e.g. Duration 6, WaitAtStart 1 and FocusDampingDuration
                    // 0.5 give 10.
                    float zoomDampingDuration = (this.action.Duration - this.action.WaitAtStart) / focusDampingDuration;
                    Presentation.PresentationCameraController.FocusCameraAt(secondFocusPosition, this.action.PosOnScreen, this.action.ZoomLevel, zoomDampingDuration);
                    this.SecondFocusLaunched = true;
                }
                // No district is revealed while the second focus has not launched.
                return;
            }
            Vector3 position = this.cameraTransform.position;
            // Iterates backwards so that RemoveAt does not shift the entries still to be visited.
            for (int j = this.WorkingPoolIndexList.Count - 1; j >= 0; j--)
            {
                int poolIndex = this.WorkingPoolIndexList[j];
                ref DistrictInfo currentDistrictInfo = ref districtInfo[poolIndex];
                // Districts released since the start are dropped without any update.
                if (!currentDistrictInfo.IsAllocated || currentDistrictInfo.PoolAllocationIndex < 0)
                    this.WorkingPoolIndexList.RemoveAt(j);
                else
                {
                    int tileIndex = currentDistrictInfo.TileIndex;
                    Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
                    bool isRevealed = false;
                    switch (this.action.PanType)
                    {
                        case CameraSequencePanType.RightToLeft:
                            // The camera moves toward -x, so a district counts as reached once it
                            // lies right of the camera x minus RevealDistance; e.g. with the
                            // camera at x 10 and RevealDistance 2, a district at x 9 is revealed
                            // since 8 < 9.
                            isRevealed = ((position.x - this.action.RevealDistance) < worldPositionInUnityWorld.x);
                            break;
                        case CameraSequencePanType.LeftToRight:
                            // Mirror check for a camera moving toward +x.
                            isRevealed = ((position.x + this.action.RevealDistance) > worldPositionInUnityWorld.x);
                            break;
                        case CameraSequencePanType.TopDown:
                        case CameraSequencePanType.DownUp:
                        // For these pan types isRevealed stays false, so their districts are
                        // refreshed only in OnActionStop.
                        case CameraSequencePanType.OnSettlement:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    if (isRevealed)
                    {
                        PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrict(currentDistrictInfo.SimulationEntityGUID);
                        if (district != null)
                            district.UpdateFromDistrictInfo(ref currentDistrictInfo, false, false);

                        // A revealed district is removed even when no presentation district was
                        // found, so this loop updates each district at most once.
                        this.WorkingPoolIndexList.RemoveAt(j);
                    }
                }
            }
        }

        protected override void OnActionEnd()
        {
        }

        protected override void OnActionStop()
        {
            DistrictInfo[] districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
            // Empties the list from the end, updating every district that is still allocated.
            for (int i = this.WorkingPoolIndexList.Count - 1; i >= 0; i--)
            {
                int index = this.WorkingPoolIndexList[i];
                this.WorkingPoolIndexList.RemoveAt(i);
                ref DistrictInfo currentDistrictInfo = ref districtInfo[index];
                if (currentDistrictInfo.IsAllocated && currentDistrictInfo.PoolAllocationIndex >= 0)
                {
                    PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrict(currentDistrictInfo.SimulationEntityGUID);
                    if (district != null)
                        district.UpdateFromDistrictInfo(ref currentDistrictInfo, false, false);
                }
            }
        }

        /// <summary>
        /// Sort comparison that orders districts from east to west. Districts in the same column
        /// compare equal; when the direction from a's tile to b's tile is an eastern one, the
        /// result 1 puts a after b.
        /// </summary>
        int RightToLeft(int a, int b)
        {
            int tileIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo[a].TileIndex;
            int otherTileIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo[b].TileIndex;
            WorldPosition worldPosition = new WorldPosition(tileIndex);
            WorldPosition otherWorldPosition = new WorldPosition(otherTileIndex);
            if (worldPosition.Column == otherWorldPosition.Column)
                return 0;

            Direction directionToTileIndex = WorldPosition.GetDirectionToTileIndex(tileIndex, otherTileIndex);
            if (directionToTileIndex == Direction.East || directionToTileIndex == Direction.SouthEast || directionToTileIndex == Direction.NorthEast)
                return 1;

            if (directionToTileIndex == Direction.West || directionToTileIndex == Direction.SouthWest || directionToTileIndex == Direction.NorthWest)
                return -1;

            // A direction that is neither eastern nor western gives 0 and leaves the pair
            // unordered.
            return 0;
        }

        /// <summary>
        /// Reverse of RightToLeft: a western direction from a to b returns 1, so western districts
        /// come first.
        /// </summary>
        int LeftToRight(int a, int b)
        {
            int tileIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo[a].TileIndex;
            int otherTileIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo[b].TileIndex;
            WorldPosition worldPosition = new WorldPosition(tileIndex);
            WorldPosition otherWorldPosition = new WorldPosition(otherTileIndex);
            if (worldPosition.Column == otherWorldPosition.Column)
                return 0;

            Direction directionToTileIndex = WorldPosition.GetDirectionToTileIndex(tileIndex, otherTileIndex);
            if (directionToTileIndex == Direction.West || directionToTileIndex == Direction.SouthWest || directionToTileIndex == Direction.NorthWest)
                return 1;

            if (directionToTileIndex == Direction.East || directionToTileIndex == Direction.SouthEast || directionToTileIndex == Direction.NorthEast)
                return -1;

            return 0;
        }
        /// <summary>
        /// Picks the first settlement in array order that is allocated, belongs to the local empire
        /// and is its capital, and stores its index in SettlementInfoIndex, or -1 if none matches.
        /// </summary>
        void GetSettlement()
        {
            this.SettlementInfoIndex = -1;
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            SettlementInfo[] settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo;
            for (int i = 0; i < settlementInfo.Length; i++)
            {
                ref SettlementInfo currentSettlementInfo = ref settlementInfo[i];
                if (currentSettlementInfo.PoolAllocationIndex >= 0 && currentSettlementInfo.EmpireIndex == empireIndex && currentSettlementInfo.IsCapital)
                {
                    this.SettlementInfoIndex = i;
                    break;
                }
            }
        }
    }
}
