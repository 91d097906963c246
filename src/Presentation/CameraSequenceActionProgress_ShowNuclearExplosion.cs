/*
 * Shows the outcome of one or more nuclear strikes during a camera sequence. OnActionStart reads
 * strike entries from the sequence's additional data, starting at the shared AdditionalDataIndex,
 * and locks each matching air strike for the sequence. OnActionUpdate waits for each air strike to
 * reach the report stage. It then starts the strike feedback on the target tile and brings
 * districts, constructions and armies on the hit tiles in line with the snapshot. OnActionEnd
 * advances the shared index past the entries used, and OnActionStop stops the feedbacks.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_ShowNuclearExplosion : CameraSequenceActionProgress<CameraSequenceAction_ShowNuclearExplosion>
    {
        /// <summary>
        /// Per-strike state: the air strike being watched, its index into the NuclearStrikes data,
        /// whether its impact was applied, and the handle of its tile feedback.
        /// </summary>
        struct NuclearBombingData
        {
            public PresentationAirStrike PresentationAirStrike;
            public int NuclearStrikeIndex;
            public bool BombingDone;
            public int NuclearStrikeFeedbackIndex;
        }

        /// <summary>
        /// Shared by every instance; OnActionStop also stops all feedback under this name.
        /// </summary>
        static StaticString nuclearStrikeFeedbackName = new StaticString("NuclearStrike_Feedback");

        /// <summary>
        /// Starts with room for five strikes and is enlarged by OnActionStart when more are needed;
        /// only the first nuclearStrikeToShowCount slots are used.
        /// </summary>
        NuclearBombingData[] nuclearStrikeToShow = new NuclearBombingData[5];
        int nuclearStrikeToShowCount = 0;

        protected override void OnActionStart()
        {
            int count = 1;
            ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[this.infoIndex];
            // With RemainingAtOnce, every entry from AdditionalDataIndex onward is shown together;
            // e.g. 7 entries with AdditionalDataIndex 3 give 4 strikes. Otherwise a single strike
            // is shown.
            if (this.action.RemainingAtOnce)
                count = cameraSequenceInfo.CameraSequenceAdditionalDatas.Count - CameraSequenceActionProgress.AdditionalDataIndex;
            // Grows the buffer to exactly count; a buffer of length 5 is kept for 4 strikes.
            if (this.nuclearStrikeToShow.Length <= count)
                Array.Resize(ref this.nuclearStrikeToShow, count);
            this.nuclearStrikeToShowCount = count;

            for (int i = 0; i < count; i++)
            {
                int startIndex = CameraSequenceActionProgress.AdditionalDataIndex + i;
                // Each entry carries the strike's index into the NuclearStrikes snapshot in
                // AdditionalInt and the air strike's GUID in AdditionalGUID.
                int nuclearStrikeIndex = cameraSequenceInfo.CameraSequenceAdditionalDatas[startIndex].AdditionalInt;
                ulong airStrikeGUID = cameraSequenceInfo.CameraSequenceAdditionalDatas[startIndex].AdditionalGUID;
                if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike((SimulationEntityGUID)airStrikeGUID, out PresentationAirStrike airStrike))
                {
                    // A missing air strike is only logged; its slot is not filled here.
                    Diagnostics.LogError(string.Format("[CameraSequence] ShowNuclearExplosion failed to get AirStrike #{0}", airStrikeGUID));
                }
                else
                {
                    airStrike.LockByCameraSequence(false);
                    this.nuclearStrikeToShow[i].BombingDone = false;
                    this.nuclearStrikeToShow[i].NuclearStrikeIndex = nuclearStrikeIndex;
                    this.nuclearStrikeToShow[i].PresentationAirStrike = airStrike;
                }
            }
        }

        protected override void OnActionUpdate()
        {
            int numBombDone = 0;
            for (int i = 0; i < this.nuclearStrikeToShowCount; i++)
            {
                ref NuclearBombingData nuclearBombingData = ref this.nuclearStrikeToShow[i];
                if (nuclearBombingData.BombingDone)
                {
                    numBombDone++;
                    continue;
                }

                // Strikes whose air strike has not yet reached _ReadyForReport are checked again
                // on later frames.
                if ((AirStrikeState)nuclearBombingData.PresentationAirStrike.CurrentAirStrikeState < AirStrikeState._ReadyForReport)
                    continue;

                // Marked done first, so the impact below is applied once per strike.
                nuclearBombingData.BombingDone = true;
                numBombDone++;
                ref NuclearStrikeInfo nuclearStrikeInfo = ref Snapshots.NuclearStrikeSnapshot.PresentationData.NuclearStrikes.Data[nuclearBombingData.NuclearStrikeIndex];

                // The returned handle is kept so OnActionStop can stop this feedback.
                nuclearBombingData.NuclearStrikeFeedbackIndex = Presentation.PresentationTileFeedbackController.StartFeedback(nuclearStrikeInfo.TargetTileIndex, 0f, ref nuclearStrikeFeedbackName, PresentationEntityLevelBuildEnums.TileFeedback.NuclearStrike, 0, 0);

                int[] tileIndices;
                int numTileIndices = 1;

                int radius = nuclearStrikeInfo.NuclearStrikeRadius;
                // A positive radius fills a buffer of radius * 25 tiles around the target, e.g. 50
                // slots for radius 2, with numTileIndices passed by ref for the count; a zero
                // radius hits only the target tile.
                if (radius > 0)
                {
                    tileIndices = new int[radius * 25];
                    CircleTileIndexArea.FillWorldPositions(nuclearStrikeInfo.TargetTileIndex, radius, ref tileIndices, ref numTileIndices);
                }
                else
                {
                    tileIndices = new int[1] { nuclearStrikeInfo.TargetTileIndex };
                }

                // Districts
                DistrictInfo[] districtInfos = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo.Data;
                // Entity slot j is read together with DistrictInfo entry j, so both arrays are
                // indexed alike.
                PresentationEntityAccess<PresentationDistrict>.EntityAccess[] districtEntities = Presentation.PresentationEntityFactoryController.DistrictPresentationEntities;
                for (int j = 0; j < districtEntities.Length; j++)
                {
                    ref PresentationEntityAccess<PresentationDistrict>.EntityAccess districtEntity = ref districtEntities[j];
                    PresentationDistrict presentationDistrict = districtEntity.Entity;
                    // The search covers only the first numTileIndices entries, so unfilled slots
                    // of the buffer are never matched.
                    if (presentationDistrict != null && Array.IndexOf(tileIndices, presentationDistrict.TileIndex, 0, numTileIndices) >= 0)
                    {
                        ref DistrictInfo districtInfo = ref districtInfos[j];
                        // A district whose info is no longer allocated or has no GUID is removed:
                        // it is first unregistered from its settlement, when it has one, and then
                        // its entity is released.
                        if (districtInfo.PoolAllocationIndex < 0 || districtInfo.SimulationEntityGUID == 0UL)
                        {
                            if (presentationDistrict.SettlementGUID != 0)
                            {
                                PresentationSettlement presentationSettlement = Presentation.PresentationEntityFactoryController.GetPresentationSettlement((ulong)presentationDistrict.SettlementGUID);
                                presentationSettlement?.UnregisterDistrict(presentationDistrict);
                            }
                            districtEntity.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                        }
                        else
                        {
                            presentationDistrict.UpdateFromDistrictInfo(ref districtInfo, false, false);
                        }
                    }
                }

                // Constructions
                ConstructionInfo[] constructionsInfos = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.ConstructionInfo.Data;
                PresentationEntityAccess<PresentationConstruction>.EntityAccess[] constructionEntities = Presentation.PresentationEntityFactoryController.PresentationConstructionEntities;
                for (int k = 0; k < constructionEntities.Length; k++)
                {
                    ref PresentationEntityAccess<PresentationConstruction>.EntityAccess constructionEntity = ref constructionEntities[k];
                    PresentationConstruction presentationConstruction = constructionEntity.Entity;
                    if (presentationConstruction != null && Array.IndexOf(tileIndices, presentationConstruction.TileIndex, 0, numTileIndices) >= 0)
                    {
                        ref ConstructionInfo constructionInfo = ref constructionsInfos[k];
                        // A construction is also released when the info in slot k names a
                        // different tile or settlement than the entity holds.
                        bool needRelease = constructionInfo.TileIndex != presentationConstruction.TileIndex
                                        || constructionInfo.SettlementSimulationEntityGUID != presentationConstruction.SettlementGUID;
                        if ((constructionInfo.PoolAllocationIndex < 0 || !constructionInfo.IsAllocated) || needRelease)
                        {
                            constructionEntity.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                        }
                        else
                        {
                            presentationConstruction.UpdateFromConstructionInfo(ref constructionInfo, false, false);
                        }
                    }
                }

                // Units
                PresentationArmy[] armyEntities = Presentation.PresentationEntityFactoryController.PresentationArmyEntities;
                foreach (PresentationArmy presentationArmy in armyEntities)
                {
                    if (presentationArmy == null)
                        continue;

                    if (Array.IndexOf(tileIndices, presentationArmy.TileIndex, 0, numTileIndices) < 0)
                        continue;

                    // Armies standing on a hit tile release their pawns with the HealthZero
                    // release type.
                    presentationArmy.TriggerPawnRelease(ReleaseType.HealthZero);
                }

                // Refreshes the tile info selection over the same tile list.
                Presentation.PresentationCameraSequenceController.RefreshTileInfoSelection(tileIndices, numTileIndices);

                // One strike at a time: if the local empire is neither instigator nor target and
                // has no bit in EmpireConcernBits, Progress is set to 0. E.g. local empire 2 gives
                // mask 4; bits 0b0101 contain it, so Progress is kept.
                if (!this.action.RemainingAtOnce)
                {
                    int index = CameraSequenceActionProgress.AdditionalDataIndex + i;
                    int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                    int localEmpireFlags = 1 << localEmpireIndex;
                    ref CameraSequenceInfo cameraSequenceInfo = ref Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[this.infoIndex];
                    if (nuclearStrikeInfo.InstigatorEmpireIndex != localEmpireIndex
                        && nuclearStrikeInfo.TargetEmpireIndex != localEmpireIndex
                        && (cameraSequenceInfo.CameraSequenceAdditionalDatas[index].EmpireConcernBits & localEmpireFlags) == 0)
                    {
                        Progress = 0f;
                    }
                }
            }

            // With RemainingAtOnce, Progress is cleared only once every strike has been applied,
            // counting those done on earlier frames.
            if (this.action.RemainingAtOnce && numBombDone == this.nuclearStrikeToShowCount)
            {
                Progress = 0f;
            }
        }

        protected override void OnActionEnd()
        {
            // Moves the shared cursor past the entries this action used, so a following action
            // reads the next ones.
            CameraSequenceActionProgress.AdditionalDataIndex += nuclearStrikeToShowCount;
        }

        protected override void OnActionStop()
        {
            // Stops each started feedback through its stored handle, then stops all feedback still
            // running under the shared name.
            for (int i = 0; i < this.nuclearStrikeToShowCount; i++)
            {
                Presentation.PresentationTileFeedbackController.StopFeedback(ref this.nuclearStrikeToShow[i].NuclearStrikeFeedbackIndex);
            }
            Presentation.PresentationTileFeedbackController.Stop(ref nuclearStrikeFeedbackName);
        }
    }
}
