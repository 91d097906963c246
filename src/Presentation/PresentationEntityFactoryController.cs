/*
 * Mirrors the game snapshot's presentation data into scene entities: settlements, districts,
 * armies, squadrons, constructions, collectibles, spawn points, round houses and jetties. For each
 * kind, slot i of an array tracks snapshot entry i, and a Synchronize method walks the snapshot
 * array to release, create or update the entity in each slot. DoStart waits for the other
 * presentation controllers and the light and post-process singletons, subscribes to
 * PresentationDataChanged, then runs a first full sync. Each handled notification reruns all syncs
 * in a fixed order and only then records the frame and local empire index the syncs compare
 * against. Per-frame updates drive armies and squadrons, spread district low-frequency updates
 * over ten frames, and resume district syncs that hit the per-pass change cap.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PostProcess;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Fx;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationEntityFactoryController : PresentationController
    {
        /// <summary>
        /// District entities get LowFrequencyUpdate on a rotating stride of this many slots, so
        /// each district is updated once every 10 calls to OnUpdate. OnUpdate shows the index
        /// arithmetic.
        /// </summary>
        public static readonly int LowFrequencyPresentationDistrictFrameInterval = 10;
        private static readonly string ArmyNameFormat = "PresentationArmy #{0} of empire {1}";
        private static readonly string SquadronNameFormat = "PresentationSquadron #{0} of empire {1}";
        /// <summary>
        /// Cap on district creations plus visual updates in one SynchronizeDistrictInfo pass.
        /// Removals are not counted against it.
        /// </summary>
        private static readonly int MaxDistrictChangePerFrame = 25;
        /// <summary>
        /// Copied from the gameplay settings service during DoStart, and stays false when that
        /// service is not registered.
        /// </summary>
        public bool MonoPawnMode;
        [System.NonSerialized]
        private Transform entityFactoryTransform;
        /// <summary>
        /// Filled from Databases in DoStart. It is public, and this class does not read it itself.
        /// </summary>
        public IDatabase<ConstructibleDefinition> UnitDefinitionDatabase;
        [System.NonSerialized]
        private PresentationEntityAccess<PresentationDistrict> districtPresentationEntities = new PresentationEntityAccess<PresentationDistrict>(128u);
        [System.NonSerialized]
        private PresentationArmy[] presentationArmyEntities = new PresentationArmy[0];
        /// <summary>
        /// Frame of the ArmyInfo array at the last army pass. Armies skip a pass only when the
        /// frame equals this value, unlike the other kinds, which skip only on a frame older than
        /// lastFrame.
        /// </summary>
        private int lastArmyFrame = -1;
        /// <summary>
        /// Slot i mirrors SquadronInfo entry i. The array is grown by copying into a larger array
        /// and is never shrunk.
        /// </summary>
        [System.NonSerialized]
        private PresentationSquadron[] presentationSquadronEntities = new PresentationSquadron[0];
        [System.NonSerialized]
        private PresentationEntityAccess<PresentationConstruction> presentationConstructionEntities = new PresentationEntityAccess<PresentationConstruction>(64u);
        [System.NonSerialized]
        private PresentationEntityAccess<PresentationCollectible> presentationCollectibleEntities = new PresentationEntityAccess<PresentationCollectible>(128u);
        [System.NonSerialized]
        private PresentationSpawnPoint[] presentationSpawnPointEntities = new PresentationSpawnPoint[0];
        [System.NonSerialized]
        private PresentationEntityAccess<PresentationRoundHouse> presentationRoundHouseEntities = new PresentationEntityAccess<PresentationRoundHouse>(64u);
        [System.NonSerialized]
        private PresentationEntityAccess<PresentationJetty> presentationJettyEntities = new PresentationEntityAccess<PresentationJetty>(64u);
        [System.NonSerialized]
        private PresentationSettlement[] presentationSettlements = new PresentationSettlement[0];
        /// <summary>
        /// Counts OnUpdate calls made while started. Its remainder by the interval picks which
        /// district stride gets its low-frequency update this frame.
        /// </summary>
        private int updateIndex;
        private IGameplaySettingsService gameplaySettingsService;
        [System.NonSerialized]
        private MercuryLight mercuryLight;
        [System.NonSerialized]
        private PollutionPostProcessVolumes postProcess;
        /// <summary>
        /// Sandbox frame recorded at the end of the last handled notification. It is -1 until the
        /// first one, and that is how each sync recognises the start.
        /// </summary>
        private int lastFrame = -1;
        /// <summary>
        /// Local empire index at the end of the last handled notification. A different index makes
        /// each sync bypass its frame check and take its start path.
        /// </summary>
        private int lastEmpireIndex = -1;
        /// <summary>
        /// Turn of the last handled notification. A new turn makes the handler reset army movement
        /// history before armies sync.
        /// </summary>
        private int lastTurn = -1;
        /// <summary>
        /// Settlement whose queued but unstarted local constructions are shown. Zero until
        /// SetSelectedSettlement is called.
        /// </summary>
        private SimulationEntityGUID selectedSettlementGUID = SimulationEntityGUID.Zero;
        [System.NonSerialized]
        private bool districtSynchronisationNotFinished;

        /// <summary>
        /// Returns the field itself, not a copy. The field is replaced whenever Array.Resize grows
        /// it, so a reference held across syncs can go stale, and slots can be null.
        /// </summary>
        public PresentationArmy[] PresentationArmyEntities
        {
            get
            {
                return this.presentationArmyEntities;
            }
        }

        /// <summary>
        /// Entries whose slot is empty or was released carry a null Entity, so callers must check
        /// it.
        /// </summary>
        public PresentationEntityAccess<PresentationDistrict>.EntityAccess[] DistrictPresentationEntities
        {
            get
            {
                return this.districtPresentationEntities.Content;
            }
        }

        public PresentationEntityAccess<PresentationConstruction>.EntityAccess[] PresentationConstructionEntities
        {
            get
            {
                return this.presentationConstructionEntities.Content;
            }
        }

        /// <summary>
        /// Coroutine that advances one frame per yield. The five presentation controllers are
        /// awaited in turn, logging on every frame one is missing. The light and post-process
        /// singletons are then polled and logged only every tenth attempt.
        /// </summary>
        public override IEnumerator DoStart()
        {
            while (Presentation.PresentationTerrainController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationTerrainController)
                });
                yield return null;
            }
            while (Presentation.PresentationVisibilityController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationVisibilityController)
                });
                yield return null;
            }
            while (Presentation.PresentationBattleReportController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationBattleController)
                });
                yield return null;
            }
            while (Presentation.PresentationBattlePreviewController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationBattlePreviewController)
                });
                yield return null;
            }
            while (Presentation.PresentationAnimationController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationAnimationController)
                });
                yield return null;
            }
            // warnCount throttles the log. If the singleton is missing for 25 frames, the message
            // appears at attempts 10 and 20 only, and the counter restarts at 0 for the
            // post-process wait.
            int warnCount = 0;
            while (this.mercuryLight == null)
            {
                this.mercuryLight = MercuryLight.Instance;
                warnCount++;
                if (warnCount % 10 == 0)
                {
                    Diagnostics.Log("{0} is waiting for {1}.", new object[]
                    {
                        base.GetType(),
                        typeof(MercuryLight)
                    });
                }
                yield return null;
            }
            warnCount = 0;
            while (this.postProcess == null)
            {
                this.postProcess = PollutionPostProcessVolumes.Instance;
                warnCount++;
                if (warnCount % 10 == 0)
                {
                    Diagnostics.Log("{0} is waiting for {1}.", new object[]
                    {
                        base.GetType(),
                        typeof(PollutionPostProcessVolumes)
                    });
                }
                yield return null;
            }
            // The controller reports starting only once all those dependencies exist. The handler
            // subscription and service lookups follow, and the mesh controller wait comes last.
            base.OnPresentationControllerStarting();
            this.entityFactoryTransform = base.transform;
            this.UnitDefinitionDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
            // The snapshot handler is subscribed before the mesh controller wait, but entity
            // creation relies on the mesh controller. A notification arriving during that wait is
            // ignored by the handler, and the initial sync below covers it.
            Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
            this.gameplaySettingsService = Services.GetService<IGameplaySettingsService>();
            // False when no settings service is registered.
            this.MonoPawnMode = this.gameplaySettingsService != null && this.gameplaySettingsService.MonoPawnMode;
            while (Presentation.PresentationEntityMeshController == null)
            {
                Diagnostics.Log("{0} is waiting for {1}.", new object[]
                {
                    base.GetType(),
                    typeof(PresentationEntityMeshController)
                });
                yield return null;
            }
            // The global reference is published and the controller marked started before the
            // initial sync. Entities created by that sync therefore already find
            // Presentation.PresentationEntityFactoryController set.
            Presentation.PresentationEntityFactoryController = this;
            base.OnPresentationControllerStarted();
            Presentation.PresentationVisibilityController.RefreshVisibility();
            // Initial sync. Unless a notification got through after the mesh controller appeared,
            // lastFrame is still -1, so every kind takes its start path and no capture animation
            // plays.
            this.GameSnapshot_PresentationDataChanged();

            bool hardUpdate = true;
            // UpdateLighting runs here once, with hardUpdate set, after the first sync has created
            // the entities.
            this.mercuryLight.UpdateLighting(hardUpdate);
            yield break;
        }

        /// <summary>
        /// Clears the global reference first, then releases districts, armies, squadrons,
        /// collectibles, spawn points, round houses, jetties and settlements with the OnQuit
        /// policy. Unsubscribing from the snapshot event comes last.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            Presentation.PresentationEntityFactoryController = null;
            base.OnPresentationControllerShutdown();
            this.districtPresentationEntities.Release(PresentationEntity.ReleasePolicy.OnQuit);
            this.ReleasePresentationEntityArray<PresentationArmy>(this.presentationArmyEntities);
            this.ReleasePresentationEntityArray<PresentationSquadron>(this.presentationSquadronEntities);
            this.presentationCollectibleEntities.Release(PresentationEntity.ReleasePolicy.OnQuit);
            this.ReleasePresentationEntityArray<PresentationSpawnPoint>(this.presentationSpawnPointEntities);
            this.presentationRoundHouseEntities.Release(PresentationEntity.ReleasePolicy.OnQuit);
            this.presentationJettyEntities.Release(PresentationEntity.ReleasePolicy.OnQuit);
            this.ReleasePresentationEntityArray(this.presentationSettlements);
            Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
            yield break;
        }

        /// <summary>
        /// Walks SettlementInfo in step with presentationSettlements. An entry with a negative pool
        /// index releases the slot's entity, a newly allocated entry creates one, and an existing
        /// one is updated in place.
        /// </summary>
        public void SynchronizeSettlementInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            ArrayWithFrame<SettlementInfo> settlementInfo = presentationData.SettlementInfo;
            // Skip test. With lastFrame 40, an array frame of 39 skips, while 40 or 41 runs. A
            // changed local empire always runs.
            if (settlementInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            // True on the first handled notification, where lastFrame is -1, or when the local
            // empire changed. In this method it only suppresses the capture animation.
            bool isStartOrEmpireChange = this.lastFrame == -1 || presentationData.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int settlementCount = settlementInfo.Length;
            // Grows but never shrinks. Array.Resize keeps existing entries and pads the new slots
            // with null.
            if (this.presentationSettlements.Length < settlementCount)
            {
                System.Array.Resize<PresentationSettlement>(ref this.presentationSettlements, settlementCount);
            }
            for (int i = 0; i < settlementCount; i++)
            {
                ref SettlementInfo settlement = ref settlementInfo.Data[i];
                if (settlement.PoolAllocationIndex < 0)
                {
                    if (this.presentationSettlements[i] != null)
                    {
                        this.presentationSettlements[i].Release(PresentationEntity.ReleasePolicy.Default);
                        this.presentationSettlements[i] = null;
                    }
                }
                else if (this.presentationSettlements[i] == null)
                {
                    this.presentationSettlements[i] = PresentationSettlement.CreateFromSettlementInfo(ref settlement);
                    // The settlement was created in or after the last processed frame. Combined
                    // with !isStartOrEmpireChange, this limits the capture animation to settlements that appeared
                    // while the player was watching.
                    bool isNewSettlement = settlement.CreationFrame >= this.lastFrame;
                    if (!isStartOrEmpireChange && isNewSettlement)
                    {
                        // GetArmy scans armies as the previous army sync left them, since the
                        // handler syncs settlements before armies. An army first seen in this same
                        // notification is not found, and no animation plays.
                        PresentationArmy army = this.GetArmy(settlement.InitiatorSimulationEntityGUID);
                        if (army != null && settlement.SettlementStatus == SettlementStatuses.Captured)
                        {
                            army.DoPlayActionAnim(ArmyActionType.CaptureSettlement);
                        }
                    }
                }
                else
                {
                    this.presentationSettlements[i].UpdateFromSettlementInfo(ref settlement);
                }
            }
        }

        /// <summary>
        /// Uses the settlement pattern for LocalEmpireInfo.DistrictInfo, and also keeps each
        /// settlement's district registry in step and caps the work per pass. Nothing runs while
        /// the camera sequence scope hides districts, and that includes the resumed passes from
        /// OnUpdate.
        /// </summary>
        public void SynchronizeDistrictInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            if ((presentationData.CameraSequenceScope & CameraSequenceScopeType.HideDistricts) != CameraSequenceScopeType.None)
            {
                return;
            }
            ArrayWithFrame<DistrictInfo> districtInfo = presentationData.LocalEmpireInfo.DistrictInfo;
            // While a capped pass is unfinished, the frame check is skipped. This lets OnUpdate's
            // resumptions run even though the snapshot frame has not advanced.
            if (!this.districtSynchronisationNotFinished && districtInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            bool isStartOrEmpireChange = this.lastFrame == -1 || presentationData.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int districtCount = districtInfo.Length;
            this.districtPresentationEntities.ResizeIFN(districtCount);
            // changeCount counts creations and visual updates in this pass. Once it reaches
            // MaxDistrictChangePerFrame (25), the loop stops and OnUpdate resumes on the following
            // frames. For example, 60 new districts take three frames: 25, 25, then 10.
            int changeCount = 0;
            for (int i = 0; i < districtCount; i++)
            {
                if (changeCount >= MaxDistrictChangePerFrame)
                {
                    break;
                }

                ref DistrictInfo district = ref districtInfo.Data[i];
                ref PresentationEntityAccess<PresentationDistrict>.EntityAccess entityAccess = ref this.districtPresentationEntities.Content[i];
                PresentationDistrict presentationDistrict = entityAccess.Entity;
                // A slot is emptied when its entry is unallocated, has GUID 0, or has a
                // construction over it. The district leaves its owning settlement's registry
                // first, so the settlement is not left holding a released entity.
                if (district.PoolAllocationIndex < 0 || district.SimulationEntityGUID == 0UL || district.HasConstructionOver)
                {
                    if (presentationDistrict != null)
                    {
                        if ((ulong)presentationDistrict.SettlementGUID >= 0UL)
                        {
                            PresentationSettlement presentationSettlement = this.GetPresentationSettlement((ulong)presentationDistrict.SettlementGUID);
                            if (presentationSettlement != null)
                            {
                                presentationSettlement.UnregisterDistrict(presentationDistrict);
                            }
                        }
                        entityAccess.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                    }
                }
                else
                {
                    // The visual counts as modified when the district's construction frame is at
                    // or after the last handled frame. For example, lastFrame 120 with
                    // ConstructionFrame 120 gives true, and 119 gives false.
                    bool hasModifiedVisual = district.ConstructionFrame >= this.lastFrame;
                    if (presentationDistrict == null)
                    {
                        presentationDistrict = PresentationDistrict.CreatePresentationDistrict(ref district, this.entityFactoryTransform, isStartOrEmpireChange, hasModifiedVisual);
                        entityAccess.Init(presentationDistrict);
                        if ((ulong)presentationDistrict.SettlementGUID >= 0UL)
                        {
                            PresentationSettlement ownerSettlement = this.GetPresentationSettlement((ulong)presentationDistrict.SettlementGUID);
                            if (ownerSettlement != null)
                            {
                                ownerSettlement.RegisterDistrict(presentationDistrict);
                            }
                        }
                        // Every creation counts toward the cap, whether or not anything visual
                        // changed.
                        changeCount++;
                    }
                    else
                    {
                        // The owner change is detected before UpdateFromDistrictInfo, while
                        // SettlementGUID still names the old owner, which is then left. After the
                        // update, the same property is read again to find the settlement to
                        // register with.
                        bool settlementChanged = (SimulationEntityGUID)district.SettlementSimulationEntityGUID != presentationDistrict.SettlementGUID;
                        if (settlementChanged)
                        {
                            PresentationSettlement oldOwnerSettlement = this.GetPresentationSettlement((ulong)presentationDistrict.SettlementGUID);
                            if (oldOwnerSettlement != null)
                            {
                                oldOwnerSettlement.UnregisterDistrict(presentationDistrict);
                            }
                        }
                        bool visualChanged = presentationDistrict.UpdateFromDistrictInfo(ref district, isStartOrEmpireChange, hasModifiedVisual);
                        entityAccess.TileIndex = district.TileIndex;
                        entityAccess.Guid = district.SimulationEntityGUID;
                        if (settlementChanged)
                        {
                            PresentationSettlement newOwnerSettlement = this.GetPresentationSettlement((ulong)presentationDistrict.SettlementGUID);
                            if (newOwnerSettlement != null)
                            {
                                newOwnerSettlement.RegisterDistrict(presentationDistrict);
                            }
                        }
                        // An update counts toward the cap only when UpdateFromDistrictInfo reports
                        // a visual change.
                        changeCount += (visualChanged ? 1 : 0);
                    }
                }
            }
            // This is also true when the 25th change fell on the last entry. That case costs one
            // extra, possibly empty, pass on the next frame.
            this.districtSynchronisationNotFinished = (changeCount >= MaxDistrictChangePerFrame);
        }

        /// <summary>
        /// Mirrors ArmyInfo into presentationArmyEntities. It handles removal with a release effect
        /// and creation, and for active armies it follows changes of identity, mesh, movement,
        /// battle preview and animation state. force skips only the frame check, so the hide-army
        /// camera scope still returns early.
        /// </summary>
        public void SynchronizeArmyInfo(bool force = false)
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            if ((presentationData.CameraSequenceScope & CameraSequenceScopeType.HideArmy) != CameraSequenceScopeType.None)
            {
                return;
            }
            ArrayWithFrame<ArmyInfo> armyInfo = presentationData.ArmyInfo;
            if (!force)
            {
                if (armyInfo.Frame == this.lastArmyFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
                {
                    return;
                }
            }
            // Recorded before the loop, so a forced pass also updates it and the next unforced
            // pass on the same frame is skipped.
            this.lastArmyFrame = presentationData.ArmyInfo.Frame;
            int armyCount = armyInfo.Data.Length;
            if (this.presentationArmyEntities.Length < armyCount)
            {
                System.Array.Resize<PresentationArmy>(ref this.presentationArmyEntities, armyCount);
            }
            CameraSequenceScopeType cameraSequenceScopeType = presentationData.CameraSequenceScope;
            bool hideArmyActionEnded = false;
            CameraSequenceExecuter cameraSequenceExecuter;
            // hideArmyActionEnded is true once a running camera sequence has finished its hide-army action. New
            // armies created then start hidden by the Sequence flag, and moved armies are
            // teleported instead of animating a path the camera should not show.
            if ((cameraSequenceScopeType & CameraSequenceScopeType.ShowArmy) != CameraSequenceScopeType.None && Presentation.PresentationCameraSequenceController.TryGetSequenceInProgress(out cameraSequenceExecuter))
            {
                hideArmyActionEnded = cameraSequenceExecuter.DoesHideArmyActionEnded();
            }
            // Shared across the whole pass and passed by ref. TryGetIndexForArmyRelease therefore
            // receives whatever index it left after the previous released army, not 0.
            int releaseInfoArrayIndex = 0;
            for (int i = 0; i < armyCount; i++)
            {
                ref ArmyInfo army = ref armyInfo.Data[i];
                PresentationArmy presentationArmy = this.presentationArmyEntities[i];
                if (army.PoolAllocationIndex < 0 || army.SimulationEntityGUID == 0UL || army.TileIndex < 0)
                {
                    if (presentationArmy != null)
                    {
                        // When ArmyReleaseInfo has an entry for this GUID, its ReleaseType is
                        // applied to the pawns before the entity is released. Otherwise the army
                        // is released without that step.
                        if (presentationData.TryGetIndexForArmyRelease(presentationArmy.SimulationEntityGuid, ref releaseInfoArrayIndex))
                        {
                            ArmyReleaseInfo armyReleaseInfo = presentationData.ArmyReleaseInfo[releaseInfoArrayIndex];
                            presentationArmy.TriggerPawnRelease(armyReleaseInfo.ReleaseType);
                        }

                        presentationArmy.Release(PresentationEntity.ReleasePolicy.Default);
                        this.presentationArmyEntities[i] = null;
                    }
                }
                else if (presentationArmy == null)
                {
                    this.presentationArmyEntities[i] = this.GenerateNewPresentationArmy(ref army);
                    // Armies created after the camera sequence's hide action has ended get the
                    // Sequence hide flag, on top of whatever GenerateNewPresentationArmy set.
                    if (hideArmyActionEnded)
                    {
                        this.presentationArmyEntities[i].SetHiddenByFlag(true, PresentationHideFlags.Sequence);
                    }
                }
                else
                {
                    // The battle lock is copied for inactive armies too.
                    presentationArmy.IsLockedByBattle = army.IsLockedByBattle;

                    // Apart from the battle lock, this branch handles inactive armies only by
                    // teleporting them when their MoveFrame changed. It assigns no other snapshot
                    // fields.
                    if (!presentationArmy.GameObject.activeInHierarchy)
                    {
                        if (army.MoveFrame != presentationArmy.MoveFrame)
                        {
                            presentationArmy.TeleportToPosition(ref army);
                        }
                    }
                    else
                    {
                        // The previous go-to index, health, army state and awake state are read
                        // before ArmyInfo is overwritten. The checks below compare old against new
                        // to decide on preview cancelling, pawn counts and animations.
                        int goToActionIndex = presentationArmy.ArmyInfo.GoToActionIndex;
                        FixedPoint healthRatio = presentationArmy.ArmyInfo.HealthRatio;
                        ArmyState armyState = presentationArmy.ArmyInfo.ArmyState;
                        AwakeState awakeState = presentationArmy.ArmyInfo.AwakeState;
                        // A different GUID in the same slot means the entry now describes another
                        // army. Identity, position and unit are then rebuilt rather than updated.
                        bool armyChanged = presentationArmy.ArmyInfo.SimulationEntityGUID != army.SimulationEntityGUID;
                        bool isEngagedInBattle = army.IsEngagedInBattle;
                        presentationArmy.ArmyInfo = army;
                        presentationArmy.IsMovementLocked = army.IsLocked;
                        presentationArmy.EmpireIndex = army.EmpireIndex;
                        if (armyChanged)
                        {
                            presentationArmy.SimulationEntityGuid = army.SimulationEntityGUID;
                            presentationArmy.ResetPositionOnArmyChanged(ref army);
                            // With a unit already present, the unit is re-pointed at the new
                            // leader's definition, affinity and transport, and its mesh is
                            // rebuilt. Without one, an army in battle is deactivated and any other
                            // gets a unit created. The health log only reports and does not stop
                            // creation.
                            if (presentationArmy.PresentationUnit != null)
                            {
                                if (army.HealthRatio <= FixedPoint.Zero)
                                {
                                    Diagnostics.LogError("Trying to generate army #{0} with invalid health ratio {1}", new object[]
                                    {
                                        army.SimulationEntityGUID,
                                        army.HealthRatio
                                    });
                                }
                                presentationArmy.PresentationUnit.SetUnitDefinition(army.LeaderUnitDefinitionName);
                                presentationArmy.PresentationUnit.VisualAffinityName = army.LeaderVisualAffinityName;
                                presentationArmy.PresentationUnit.SetNavalTransportDefinition(army.NavalTransportDefinitionName);
                                bool hasArmyBeenEmbarkedOrDebarked = (army.ArmyFlags & ArmyFlags.HasBeenEmbarkedOrDebarked) != ArmyFlags.None;
                                presentationArmy.DoUpdateMesh(isEngagedInBattle, hasArmyBeenEmbarkedOrDebarked);
                            }
                            else if (isEngagedInBattle)
                            {
                                presentationArmy.GameObject.SetActive(false);
                            }
                            else
                            {
                                if (army.HealthRatio <= FixedPoint.Zero)
                                {
                                    Diagnostics.LogError("Trying to generate army #{0} with invalid health ratio {1}", new object[]
                                    {
                                        army.SimulationEntityGUID,
                                        army.HealthRatio
                                    });
                                }
                                presentationArmy.CreatePresentationUnit();
                            }
                        }
                        else
                        {
                            // meshChanged means the leader's visual affinity, unit definition or naval
                            // transport changed, so the mesh must be rebuilt instead of just
                            // refreshing pawns.
                            bool meshChanged = false;
                            if (presentationArmy.PresentationUnit != null)
                            {
                                if (army.LeaderVisualAffinityName != presentationArmy.PresentationUnit.VisualAffinityName)
                                {
                                    meshChanged = true;
                                }
                                else if (army.LeaderUnitDefinitionName != presentationArmy.PresentationUnit.UnitDefinition.Name)
                                {
                                    meshChanged = true;
                                }
                                else if (presentationArmy.PresentationUnit.IsNaval)
                                {
                                    // The transport mismatch is checked only for naval units whose
                                    // definition casts to LandUnitDefinition. A null transport
                                    // compares as StaticString.Empty.
                                    ConstructibleDefinition presentationNavalUnitDefinition = presentationArmy.PresentationUnit.UnitDefinition as LandUnitDefinition;
                                    if (presentationNavalUnitDefinition != null)
                                    {
                                        StaticString b = presentationArmy.PresentationUnit.NavalTransportDefinition?.Name ?? StaticString.Empty;
                                        meshChanged = (army.NavalTransportDefinitionName != b);
                                    }
                                }
                                // The comparisons above must run before these setters, which apply
                                // the snapshot values whether or not anything differed.
                                presentationArmy.PresentationUnit.SetUnitDefinition(army.LeaderUnitDefinitionName);
                                presentationArmy.PresentationUnit.VisualAffinityName = army.LeaderVisualAffinityName;
                                presentationArmy.PresentationUnit.SetNavalTransportDefinition(army.NavalTransportDefinitionName);
                            }
                            // Movement rules. An army not yet ready snaps to its tile. A new
                            // MoveFrame animates through UpdateMovementHistory, or snaps instead
                            // once the sequence's hide action has ended. With an unchanged
                            // MoveFrame, the army snaps only in that sequence case.
                            if (!presentationArmy.IsReady)
                            {
                                presentationArmy.TeleportToPosition(ref army);
                            }
                            else if (presentationArmy.MoveFrame != army.MoveFrame)
                            {
                                if (hideArmyActionEnded)
                                {
                                    presentationArmy.TeleportToPosition(ref army);
                                }
                                else
                                {
                                    presentationArmy.UpdateMovementHistory(ref army);
                                }
                            }
                            else if (hideArmyActionEnded)
                            {
                                presentationArmy.IsMoving();
                                presentationArmy.TeleportToPosition(ref army);
                            }
                            if (meshChanged)
                            {
                                // For a rebuilt mesh, the embarked-or-debarked argument is the
                                // unit's IsNaval state rather than the army flag used in the
                                // army-changed branch.
                                bool hasBeenEmbarkedOrDebarked = presentationArmy.PresentationUnit.IsNaval;
                                presentationArmy.DoUpdateMesh(isEngagedInBattle, hasBeenEmbarkedOrDebarked);
                            }
                            else if (presentationArmy.PresentationUnit != null && presentationArmy.PresentationUnit.IsLoaded)
                            {
                                presentationArmy.UpdatePawnsVisibility();

                                // The pawn count refresh is skipped when the old or new health
                                // ratio is zero or the army is in battle. For example, old 0.5 and
                                // new 0.3 out of battle refreshes, while new 0 does not.
                                if (healthRatio != FixedPoint.Zero && !isEngagedInBattle && presentationArmy.ArmyInfo.HealthRatio != FixedPoint.Zero)
                                {
                                    presentationArmy.PresentationUnit.UpdatePawnsCount();
                                }
                            }
                        }
                        // A change of go-to action can end an attack preview: either the old
                        // action was an active Attack or the new one is a pending Attack. If both
                        // hold, the pending action's army and target are cancelled, since they are
                        // assigned last.
                        if (army.GoToActionIndex != goToActionIndex)
                        {
                            bool cancelPreview = false;
                            SimulationEntityGUID actionArmy = SimulationEntityGUID.Zero;
                            SimulationEntityGUID actionTarget = SimulationEntityGUID.Zero;

                            if (goToActionIndex >= 0)
                            {
                                ArmyGoToActionInfo previousGoToAction = presentationData.ArmyGoToActionInfo.Data[goToActionIndex];
                                if (previousGoToAction.ActionType == ArmyGoToActionType.Attack && previousGoToAction.ActionStatus == Interop.ActionStatus.Active)
                                {
                                    cancelPreview = true;
                                    actionArmy = previousGoToAction.ActionArmy;
                                    actionTarget = previousGoToAction.ActionTarget;
                                }
                            }

                            if (army.GoToActionIndex >= 0)
                            {
                                ArmyGoToActionInfo pendingGoToAction = presentationData.ArmyGoToActionInfo.Data[army.GoToActionIndex];
                                if (pendingGoToAction.ActionType == ArmyGoToActionType.Attack && pendingGoToAction.ActionStatus == Interop.ActionStatus.Pending)
                                {
                                    cancelPreview = true;
                                    actionArmy = pendingGoToAction.ActionArmy;
                                    actionTarget = pendingGoToAction.ActionTarget;
                                }
                            }
                            if (cancelPreview)
                            {
                                Presentation.PresentationBattlePreviewController.CancelPresentationBattlePreview(actionArmy, actionTarget);
                            }
                        }

                        // Only transitions into Loading or Launching play an animation. A
                        // transition into any other state plays none.
                        if (army.ArmyState != armyState)
                        {
                            switch (army.ArmyState)
                            {
                                case ArmyState.Loading:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.Loading);
                                    break;
                                case ArmyState.Launching:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.ReorderToLoading);
                                    break;
                            }
                        }
                        // Each listed awake-state transition maps to one action animation. States
                        // not listed play nothing.
                        if (army.AwakeState != awakeState)
                        {
                            switch (army.AwakeState)
                            {
                                case AwakeState.Switch:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.SwitchOn);
                                    break;
                                case AwakeState.Awake:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.WakeUp);
                                    break;
                                case AwakeState.Sleep:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.FallAsleep);
                                    break;
                                case AwakeState.Rest:
                                    presentationArmy.DoPlayActionAnim(ArmyActionType.Rest);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the army's slot by reference and compares the army with the snapshot entry at the
        /// same index, relying on the slot-parallel layout. An army not in the array is ignored. It
        /// teleports when either the MoveFrame or the tile differs, so an army already matching
        /// both stays put.
        /// </summary>
        public void ForceArmyPosition(PresentationArmy army)
        {
            ArrayWithFrame<ArmyInfo> armyInfo = Snapshots.GameSnapshot.PresentationData.ArmyInfo;
            int armyIndex = System.Array.IndexOf<PresentationArmy>(this.presentationArmyEntities, army);
            if (armyIndex >= 0)
            {
                ref ArmyInfo snapshotArmy = ref armyInfo.Data[armyIndex];
                if (army.MoveFrame != snapshotArmy.MoveFrame)
                {
                    army.TeleportToPosition(ref snapshotArmy);
                }
                else if (army.TileIndex != snapshotArmy.TileIndex)
                {
                    army.TeleportToPosition(ref snapshotArmy);
                }
            }
        }

        /// <summary>
        /// Mirrors SquadronInfo into presentationSquadronEntities and creates or releases an air
        /// formation alongside each squadron. It uses the same lastFrame test as settlements and
        /// the same hide-army scope check as armies.
        /// </summary>
        public void SynchronizeSquadronInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            if ((presentationData.CameraSequenceScope & CameraSequenceScopeType.HideArmy) != CameraSequenceScopeType.None)
            {
                return;
            }
            ArrayWithFrame<SquadronInfo> squadronInfo = presentationData.SquadronInfo;
            if (squadronInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            SquadronInfo[] data = squadronInfo.Data;
            int squadronCount = data.Length;
            int entityCount = this.presentationSquadronEntities.Length;
            if (entityCount < squadronCount)
            {
                PresentationSquadron[] grownEntities = new PresentationSquadron[squadronCount];
                System.Array.Copy(this.presentationSquadronEntities, grownEntities, entityCount);
                this.presentationSquadronEntities = grownEntities;
            }

            for (int i = 0; i < squadronCount; i++)
            {
                ref SquadronInfo squadron = ref data[i];
                PresentationSquadron presentationSquadron = this.presentationSquadronEntities[i];
                if (squadron.PoolAllocationIndex < 0 || squadron.SimulationEntityGUID == 0UL || squadron.TileIndex < 0)
                {
                    // A vanished squadron is kept while the snapshot entry or the entity is locked
                    // by an air strike. It stays in its slot until a later pass or
                    // ReleaseSquadronIfNeeded finds both unlocked.
                    if (presentationSquadron != null && !squadron.IsLockedByAirStrike && !presentationSquadron.IsLockedByAirStrike)
                    {
                        Presentation.PresentationAirPatrolController.ReleasePresentationAirFormation(presentationSquadron.SimulationEntityGuid);
                        presentationSquadron.Release(PresentationEntity.ReleasePolicy.Default);
                        this.presentationSquadronEntities[i] = null;
                    }
                }
                else if (presentationSquadron == null)
                {
                    // The formation is keyed by the squadron GUID and is created after the
                    // squadron itself.
                    this.presentationSquadronEntities[i] = this.GenerateNewPresentationSquadron(ref squadron, i);
                    Presentation.PresentationAirPatrolController.CreatePresentationAirFormation(squadron.SimulationEntityGUID);
                }
                else
                {
                    if (presentationSquadron.IsLockedByBattle != squadron.IsLockedByBattle)
                    {
                        presentationSquadron.IsLockedByBattle = squadron.IsLockedByBattle;
                    }
                    // Inactive squadrons only get the battle lock, and their SquadronInfo stays as
                    // it was.
                    if (presentationSquadron.GameObject.activeInHierarchy)
                    {
                        // The previous info is kept so lock and in-action transitions can be
                        // detected after the new info is stored.
                        SquadronInfo previousSquadronInfo = presentationSquadron.SquadronInfo;
                        presentationSquadron.SquadronInfo = squadron;
                        presentationSquadron.SimulationEntityGuid = squadron.SimulationEntityGUID;
                        presentationSquadron.EmpireIndex = squadron.EmpireIndex;
                        PresentationAirFormation presentationAirFormation = null;
                        // All remaining updates need the squadron's air formation. Without one,
                        // the air-strike flags, unit and position are left unchanged this pass.
                        if (Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(squadron.SimulationEntityGUID, out presentationAirFormation))
                        {
                            // While locked by an air strike, nothing else is refreshed. The
                            // formation status is set once on entering the lock and reset once on
                            // leaving it.
                            if (squadron.IsLockedByAirStrike)
                            {
                                if (!previousSquadronInfo.IsLockedByAirStrike)
                                {
                                    presentationAirFormation.CurrentStatus = PresentationAirFormation.Status.LockForAirStrike;
                                    presentationSquadron.IsLockedByAirStrike = true;
                                }
                            }
                            else
                            {
                                if (previousSquadronInfo.IsLockedByAirStrike)
                                {
                                    presentationAirFormation.CurrentStatus = PresentationAirFormation.Status.None;
                                    presentationSquadron.IsLockedByAirStrike = false;
                                }
                                if (previousSquadronInfo.IsInAction != squadron.IsInAction)
                                {
                                    presentationSquadron.SetIsInAction(squadron.IsInAction);
                                }

                                if (presentationSquadron.PresentationUnit != null && presentationSquadron.PresentationUnit.UnitDefinition.Name != squadron.LeaderUnitDefinitionName)
                                {
                                    presentationSquadron.PresentationUnit.SetUnitDefinition(squadron.LeaderUnitDefinitionName);
                                    presentationSquadron.PresentationUnit.PresentationUnitDefinition = presentationSquadron.PresentationUnit.UnitDefinition.PresentationUnitDefinition;
                                }
                                // A position change teleports the squadron to the new tile and
                                // notifies the formation. After that the formation's air units are
                                // pruned and refreshed.
                                if (presentationSquadron.TileIndex != squadron.TileIndex)
                                {
                                    presentationSquadron.TeleportToPosition(new WorldPosition(squadron.TileIndex));
                                    presentationAirFormation.OnPositionChange();
                                }
                                presentationAirFormation.RemoveObsoleteAirUnits();
                                presentationAirFormation.RefreshAirUnits();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the local empire's ConstructionInfo. A construction is shown when it is
        /// allocated, queued and on a tile, and either started or belonging to the local empire's
        /// selected settlement. forceSynchronization skips the frame check, which
        /// SetSelectedSettlement uses because a selection change alters visibility without a new
        /// frame.
        /// </summary>
        public void SynchronizeConstructionInfo(bool forceSynchronization = false)
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            if ((presentationData.CameraSequenceScope & CameraSequenceScopeType.HideDistricts) != CameraSequenceScopeType.None)
            {
                return;
            }
            ref ArrayWithFrame<ConstructionInfo> constructionInfo = ref presentationData.LocalEmpireInfo.ConstructionInfo;
            if (!forceSynchronization && constructionInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            bool isStartOrEmpireChange = this.lastFrame == -1 || presentationData.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int constructionCount = constructionInfo.Length;
            this.presentationConstructionEntities.ResizeIFN(constructionCount);
            int localEmpireIndex = presentationData.LocalEmpireInfo.EmpireIndex;

            for (int i = 0; i < constructionCount; i++)
            {
                ref ConstructionInfo construction = ref constructionInfo.Data[i];
                ref PresentationEntityAccess<PresentationConstruction>.EntityAccess entityAccess = ref this.presentationConstructionEntities.Content[i];
                PresentationConstruction presentationConstruction = entityAccess.Entity;

                // For example, an unstarted queued construction of the local empire shows only
                // while its settlement is selected, and selecting another settlement releases it
                // in the forced pass. A started one shows regardless of selection or empire.
                if (construction.PoolAllocationIndex < 0 || !construction.IsInQueue || construction.TileIndex < 0 || !(construction.IsStarted || (construction.EmpireIndex == localEmpireIndex && (SimulationEntityGUID)construction.SettlementSimulationEntityGUID == this.selectedSettlementGUID)))
                {
                    if (presentationConstruction != null)
                    {
                        entityAccess.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                    }
                }
                else
                {
                    bool hasModifiedVisual = construction.ConstructionFrame >= this.lastFrame;
                    if (presentationConstruction == null)
                    {
                        presentationConstruction = PresentationConstruction.CreatePresentationConstruction(ref construction, this.entityFactoryTransform, isStartOrEmpireChange, hasModifiedVisual);
                        entityAccess.Init(presentationConstruction);
                    }
                    else
                    {
                        presentationConstruction.UpdateFromConstructionInfo(ref construction, isStartOrEmpireChange, hasModifiedVisual);
                        entityAccess.TileIndex = construction.TileIndex;
                        // The access record stores the settlement GUID here, so GUID-based lookups
                        // on constructions go by settlement.
                        entityAccess.Guid = construction.SettlementSimulationEntityGUID;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors CollectibleInfo. A collectible is shown only if it is available for the local
        /// empire, and it is created or updated with whether that empire has detected it.
        /// </summary>
        public void SynchronizeCuriosityInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            ArrayWithFrame<CollectibleInfo> collectibleInfo = presentationData.CollectibleInfo;
            if (collectibleInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            int collectibleCount = collectibleInfo.Length;
            this.presentationCollectibleEntities.ResizeIFN(collectibleCount);
            int empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;

            for (int i = 0; i < collectibleCount; i++)
            {
                ref PresentationEntityAccess<PresentationCollectible>.EntityAccess entityAccess = ref this.presentationCollectibleEntities.Content[i];
                PresentationCollectible presentationCollectible = entityAccess.Entity;
                ref CollectibleInfo collectible = ref collectibleInfo.Data[i];
                if (collectible.PoolAllocationIndex < 0 || !collectible.IsAvailableFor(empireIndex))
                {
                    if (presentationCollectible != null)
                    {
                        entityAccess.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                    }
                }
                else
                {
                    bool hasBeenDetected = collectible.IsDetectedBy(empireIndex);
                    if (presentationCollectible == null)
                    {
                        presentationCollectible = PresentationCollectible.CreatePresentationCollectible(ref collectible, this.entityFactoryTransform, hasBeenDetected);
                        entityAccess.Init(presentationCollectible);
                    }
                    else
                    {
                        presentationCollectible.UpdateFromCollectibleInfo(ref collectible, hasBeenDetected);
                        entityAccess.Guid = collectible.SimulationEntityGUID;
                        entityAccess.TileIndex = collectible.TileIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the local empire's spawn points, kept in a plain array
        /// grown with Array.Resize. An entry needs a non-negative pool index, IsAllocated and a
        /// tile to be shown.
        /// </summary>
        public void SynchronizeSpawnPointInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            ArrayWithFrame<SpawnPointInfo> spawnPointInfo = presentationData.LocalEmpireInfo.SpawnPointInfo;
            if (spawnPointInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            bool isStartOrEmpireChange = this.lastFrame == -1 || presentationData.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int spawnPointCount = spawnPointInfo.Length;
            if (this.presentationSpawnPointEntities.Length < spawnPointCount)
            {
                System.Array.Resize<PresentationSpawnPoint>(ref this.presentationSpawnPointEntities, spawnPointCount);
            }
            for (int i = 0; i < spawnPointCount; i++)
            {
                ref SpawnPointInfo spawnPoint = ref spawnPointInfo.Data[i];
                PresentationSpawnPoint presentationSpawnPoint = this.presentationSpawnPointEntities[i];
                if (spawnPoint.PoolAllocationIndex < 0 || !spawnPoint.IsAllocated || spawnPoint.TileIndex < 0)
                {
                    if (presentationSpawnPoint != null)
                    {
                        presentationSpawnPoint.Release(PresentationEntity.ReleasePolicy.Default);
                        this.presentationSpawnPointEntities[i] = null;
                    }
                }
                else if (presentationSpawnPoint == null)
                {
                    presentationSpawnPoint = PresentationSpawnPoint.CreatePresentationSpawnPoint(ref spawnPoint, this.entityFactoryTransform, isStartOrEmpireChange);
                    this.presentationSpawnPointEntities[i] = presentationSpawnPoint;
                }
                else
                {
                    presentationSpawnPoint.UpdateFromSpawnPointInfo(ref spawnPoint, isStartOrEmpireChange);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the local empire's round houses. Allocation is the only
        /// visibility rule, and the access record caches the tile and GUID on update.
        /// </summary>
        public void SynchronizeRoundHouseInfo()
        {
            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            ArrayWithFrame<RoundHouseInfo> roundHouseInfo = presentationData.LocalEmpireInfo.RoundHouseInfo;
            if (roundHouseInfo.Frame < this.lastFrame && presentationData.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            bool isStartOrEmpireChange = this.lastFrame == -1 || presentationData.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int roundHouseCount = roundHouseInfo.Length;
            this.presentationRoundHouseEntities.ResizeIFN(roundHouseCount);
            for (int i = 0; i < roundHouseCount; i++)
            {
                ref RoundHouseInfo roundHouse = ref roundHouseInfo.Data[i];
                ref PresentationEntityAccess<PresentationRoundHouse>.EntityAccess entityAccess = ref this.presentationRoundHouseEntities.Content[i];
                PresentationRoundHouse presentationRoundHouse = entityAccess.Entity;
                if (roundHouse.PoolAllocationIndex < 0 || !roundHouse.IsAllocated)
                {
                    if (presentationRoundHouse != null)
                    {
                        entityAccess.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                    }
                }
                else if (presentationRoundHouse == null)
                {
                    presentationRoundHouse = PresentationRoundHouse.CreatePresentationRoundHouse(ref roundHouse, this.entityFactoryTransform, isStartOrEmpireChange);
                    entityAccess.Init(presentationRoundHouse);
                }
                else
                {
                    presentationRoundHouse.UpdateFromRoundHouseInfo(ref roundHouse, isStartOrEmpireChange);
                    entityAccess.TileIndex = roundHouse.TileIndex;
                    entityAccess.Guid = roundHouse.GUID;
                }
            }
        }

        /// <summary>
        /// Jetties reuse RoundHouseInfo as their record type and follow the round-house pattern.
        /// Here, force is the start-or-empire-change flag.
        /// </summary>
        public void SynchronizeJettyInfo()
        {
            GameSnapshot.Data data = Snapshots.GameSnapshot.PresentationData;
            ArrayWithFrame<RoundHouseInfo> jettyInfo = data.LocalEmpireInfo.JettyInfo;
            if (jettyInfo.Frame < this.lastFrame && data.LocalEmpireInfo.EmpireIndex == this.lastEmpireIndex)
            {
                return;
            }
            bool force = this.lastFrame == -1 || data.LocalEmpireInfo.EmpireIndex != this.lastEmpireIndex;
            int jettyCount = jettyInfo.Length;
            this.presentationJettyEntities.ResizeIFN(jettyCount);
            for (int i = 0; i < jettyCount; i++)
            {
                ref RoundHouseInfo jetty = ref jettyInfo.Data[i];
                ref PresentationEntityAccess<PresentationJetty>.EntityAccess entityAccess = ref this.presentationJettyEntities.Content[i];
                PresentationJetty presentationJetty = entityAccess.Entity;
                if (jetty.PoolAllocationIndex < 0 || !jetty.IsAllocated)
                {
                    if (presentationJetty != null)
                    {
                        entityAccess.ReleaseEntity(PresentationEntity.ReleasePolicy.Default);
                    }
                }
                else if (presentationJetty == null)
                {
                    presentationJetty = PresentationJetty.CreatePresentationJetty(ref jetty, this.entityFactoryTransform, force);
                    entityAccess.Init(presentationJetty);
                }
                else
                {
                    presentationJetty.UpdateFromJettyInfo(ref jetty, force);
                    entityAccess.TileIndex = jetty.TileIndex;
                    entityAccess.Guid = jetty.GUID;
                }
            }
        }

        /// <summary>
        /// No-op when the GUID is unchanged. Otherwise it stores the GUID and runs a forced
        /// construction sync straight away, so constructions appear or disappear without waiting
        /// for the next snapshot notification.
        /// </summary>
        public void SetSelectedSettlement(SimulationEntityGUID newSelectedSettlementGUID)
        {
            if (this.selectedSettlementGUID == newSelectedSettlementGUID)
            {
                return;
            }
            this.selectedSettlementGUID = newSelectedSettlementGUID;
            this.SynchronizeConstructionInfo(true);
        }

        /// <summary>
        /// Linear scan that returns the first non-null army with this GUID, or null when there is
        /// none. Its cost grows with the array length, empty slots included.
        /// </summary>
        public PresentationArmy GetArmy(ulong guid)
        {
            int armyCount = this.presentationArmyEntities.Length;
            for (int i = 0; i < armyCount; i++)
            {
                PresentationArmy presentationArmy = this.presentationArmyEntities[i];
                if (presentationArmy != null && presentationArmy.SimulationEntityGuid == guid)
                {
                    return presentationArmy;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first army on the tile, skipping null slots and entities with a zero GUID.
        /// </summary>
        public PresentationEntity GetArmyAtPosition(WorldPosition position)
        {
            return this.GetEntityAtPosition(position, this.presentationArmyEntities);
        }

        public PresentationSquadron GetSquadron(ulong guid)
        {
            int squadronCount = this.presentationSquadronEntities.Length;
            for (int i = 0; i < squadronCount; i++)
            {
                PresentationSquadron presentationSquadron = this.presentationSquadronEntities[i];
                if (presentationSquadron != null && presentationSquadron.SimulationEntityGuid == guid)
                {
                    return presentationSquadron;
                }
            }
            return null;
        }

        public PresentationEntity GetSquadronAtPosition(WorldPosition position)
        {
            return this.GetEntityAtPosition(position, this.presentationSquadronEntities);
        }

        /// <summary>
        /// Releases the squadron with this GUID, together with its air formation, once the snapshot
        /// no longer holds it and neither side is locked by an air strike. This frees a squadron
        /// that SynchronizeSquadronInfo kept because of the lock. Only the first squadron matching
        /// the GUID is considered.
        /// </summary>
        public void ReleaseSquadronIfNeeded(ulong guid)
        {
            int squadronCount = this.presentationSquadronEntities.Length;
            for (int i = 0; i < squadronCount; i++)
            {
                PresentationSquadron presentationSquadron = this.presentationSquadronEntities[i];
                if (presentationSquadron != null && presentationSquadron.SimulationEntityGuid == guid)
                {
                    int poolAllocationIndex = presentationSquadron.SquadronInfo.PoolAllocationIndex;
                    // The snapshot entry is looked up by the squadron's stored pool allocation
                    // index, not by its slot i.
                    ref SquadronInfo squadron = ref Snapshots.GameSnapshot.PresentationData.SquadronInfo.Data[poolAllocationIndex];
                    // The squadron is kept if the entry is still allocated with a GUID and a tile,
                    // or if either lock flag is set. && binds tighter than ||, so the lock test
                    // applies on its own.
                    if (squadron.PoolAllocationIndex >= 0 && squadron.SimulationEntityGUID != 0UL&& squadron.TileIndex >= 0 || (squadron.IsLockedByAirStrike || presentationSquadron.IsLockedByAirStrike))
                    {
                        break;
                    }
                    Presentation.PresentationAirPatrolController.ReleasePresentationAirFormation(presentationSquadron.SimulationEntityGuid);
                    presentationSquadron.Release(PresentationEntity.ReleasePolicy.Default);
                    this.presentationSquadronEntities[i] = null;
                    return;
                }
            }
        }

        public PresentationDistrict GetDistrict(ulong guid)
        {
            return this.districtPresentationEntities.FindById(guid);
        }

        public PresentationDistrict GetDistrictAtPosition(WorldPosition position)
        {
            return this.districtPresentationEntities.FindByPosition(position);
        }

        public void FillDistrictsInPositions(List<WorldPosition> positions, List<PresentationDistrict> districts)
        {
            this.districtPresentationEntities.FillEntityInPositions(positions, districts);
        }

        public PresentationConstruction GetConstructionAtPosition(WorldPosition position)
        {
            return this.presentationConstructionEntities.FindByPosition(position);
        }

        /// <summary>
        /// Appends every entity of each listed kind on the tile to the list without clearing it
        /// first. Plain arrays go through the generic helper and access collections through their
        /// own fill method. Settlements are not included.
        /// </summary>
        public void FillWithAllEntityAtPosition(WorldPosition position, List<PresentationEntity> entities)
        {
            this.FillEntityAtPosition<PresentationArmy>(position, this.presentationArmyEntities, entities);
            this.FillEntityAtPosition<PresentationSquadron>(position, this.presentationSquadronEntities, entities);
            this.districtPresentationEntities.FillEntityAtPosition(position, entities);
            this.presentationConstructionEntities.FillEntityAtPosition(position, entities);
            this.presentationCollectibleEntities.FillEntityAtPosition(position, entities);
            this.FillEntityAtPosition<PresentationSpawnPoint>(position, this.presentationSpawnPointEntities, entities);
            this.presentationRoundHouseEntities.FillEntityAtPosition(position, entities);
            this.presentationJettyEntities.FillEntityAtPosition(position, entities);
        }

        /// <summary>
        /// Priority order is army, then squadron, district and construction. Collectibles, spawn
        /// points, round houses and jetties are never returned here.
        /// </summary>
        public PresentationEntity GetAnyEntityAtPosition(WorldPosition position)
        {
            PresentationEntity presentationEntity = this.GetArmyAtPosition(position);
            if (presentationEntity == null)
            {
                presentationEntity = this.GetSquadronAtPosition(position);
            }
            if (presentationEntity == null)
            {
                presentationEntity = this.GetDistrictAtPosition(position);
            }
            if (presentationEntity == null)
            {
                presentationEntity = this.GetConstructionAtPosition(position);
            }
            return presentationEntity;
        }

        /// <summary>
        /// Linear scan that returns null when no settlement has the GUID.
        /// </summary>
        public PresentationSettlement GetPresentationSettlement(ulong presentationSettlementGuid)
        {
            PresentationSettlement result = null;
            for (int i = 0; i < this.presentationSettlements.Length; i++)
            {
                if (this.presentationSettlements[i] != null && this.presentationSettlements[i].SimulationEntityGUID == presentationSettlementGuid)
                {
                    result = this.presentationSettlements[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs only once the controller has started. Armies and squadrons are updated on every
        /// call, while districts are updated in strides so each gets LowFrequencyUpdate once per 10
        /// calls.
        /// </summary>
        internal override void OnUpdate()
        {
            if (base.Status != PresentationController.PresentationControllerStatusEnum.Started)
            {
                return;
            }
            for (int i = 0; i < this.presentationArmyEntities.Length; i++)
            {
                this.presentationArmyEntities[i]?.OnUpdate();
            }
            for (int j = 0; j < this.presentationSquadronEntities.Length; j++)
            {
                this.presentationSquadronEntities[j]?.OnUpdate();
            }
            // For example, updateIndex 23 gives firstIndex 3, so slots 3, 13, 23 and so on are
            // updated, and the next call starts at 4.
            int firstIndex = updateIndex % PresentationEntityFactoryController.LowFrequencyPresentationDistrictFrameInterval;
            int districtCount = this.districtPresentationEntities.Content.Length;
            for (int k = firstIndex; k < districtCount; k += PresentationEntityFactoryController.LowFrequencyPresentationDistrictFrameInterval)
            {
                if (this.districtPresentationEntities.Content[k].Entity != null)
                {
                    this.districtPresentationEntities.Content[k].Entity.LowFrequencyUpdate();
                }
            }
            this.updateIndex++;
            // Continues a district sync that hit the change cap, after this frame's low-frequency
            // pass.
            if (this.districtSynchronisationNotFinished)
            {
                this.SynchronizeDistrictInfo();
            }
        }

        internal override void OnLateUpdate()
        {
            if (base.Status != PresentationController.PresentationControllerStatusEnum.Started)
            {
                return;
            }
            for (int i = 0; i < this.presentationArmyEntities.Length; i++)
            {
                this.presentationArmyEntities[i]?.OnLateUpdate();
            }
            for (int j = 0; j < this.presentationSquadronEntities.Length; j++)
            {
                this.presentationSquadronEntities[j]?.OnLateUpdate();
            }
        }

        /// <summary>
        /// Called on a turn change before the army sync. It resets each existing army's movement
        /// history to its snapshot entry, skipping entries that are unallocated, have GUID 0 or
        /// have no tile.
        /// </summary>
        private void ResetArmyInfo()
        {
            int presentationArmyEntityCount = this.presentationArmyEntities.Length;
            ArmyInfo[] data = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data;
            for (int i = 0; i < presentationArmyEntityCount; i++)
            {
                ref ArmyInfo army = ref data[i];
                if (army.PoolAllocationIndex >= 0 && army.SimulationEntityGUID != 0UL && army.TileIndex >= 0)
                {
                    this.presentationArmyEntities[i]?.ResetMovementHistory(ref army);
                }
            }
        }

        private PresentationEntity GetEntityAtPosition(WorldPosition position, PresentationEntity[] candidates)
        {
            int entityCount = candidates.Length;
            for (int i = 0; i < entityCount; i++)
            {
                PresentationEntity presentationEntity = candidates[i];
                if (!(presentationEntity == null) && !((SimulationEntityGUID)presentationEntity.SimulationEntityGuid == SimulationEntityGUID.Zero) && presentationEntity.WorldPosition == position)
                {
                    return presentationEntity;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns whether anything was added. The callers in this class ignore the result.
        /// </summary>
        private bool FillEntityAtPosition<T>(WorldPosition position, T[] candidates, List<PresentationEntity> entities) where T : PresentationEntity
        {
            bool result = false;
            int entityCount = candidates.Length;
            for (int i = 0; i < entityCount; i++)
            {
                T t = candidates[i];
                if (!(t == null) && !((SimulationEntityGUID)t.SimulationEntityGuid == SimulationEntityGUID.Zero) && t.WorldPosition == position)
                {
                    entities.Add(t);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Instantiates the army prefab under the factory transform, copies identity from the
        /// snapshot and places the army on its tile. An army engaged in battle is created inactive
        /// and gets no unit here.
        /// </summary>
        private PresentationArmy GenerateNewPresentationArmy(ref ArmyInfo armyInfo)
        {
            PresentationArmy presentationArmy = UnityEngine.Object.Instantiate<PresentationArmy>(PresentationEntityFactoryControllerSettings.Instance.PresentationArmyPrefab, this.entityFactoryTransform);
            presentationArmy.ArmyInfo = armyInfo;
            presentationArmy.SimulationEntityGuid = armyInfo.SimulationEntityGUID;
            presentationArmy.EmpireIndex = armyInfo.EmpireIndex;
            // For example, GUID 42 of empire 1 is named "PresentationArmy #42 of empire 1".
            presentationArmy.name = string.Format(PresentationEntityFactoryController.ArmyNameFormat, presentationArmy.SimulationEntityGuid, presentationArmy.EmpireIndex);
            presentationArmy.TeleportToPosition(ref armyInfo);
            if (armyInfo.IsEngagedInBattle)
            {
                presentationArmy.GameObject.SetActive(false);
            }
            else
            {
                if (armyInfo.HealthRatio <= FixedPoint.Zero)
                {
                    Diagnostics.LogError("Trying to generate army #{0} with invalid health ratio {1}", new object[]
                    {
                        armyInfo.SimulationEntityGUID,
                        armyInfo.HealthRatio
                    });
                }
                presentationArmy.CreatePresentationUnit();
            }
            return presentationArmy;
        }

        /// <summary>
        /// Squadrons in action are created with neither a position nor a unit. Any other squadron
        /// is placed on its tile and gets a unit, after the health log.
        /// </summary>
        private PresentationSquadron GenerateNewPresentationSquadron(ref SquadronInfo squadronInfo, int index)
        {
            PresentationSquadron presentationSquadron = UnityEngine.Object.Instantiate<PresentationSquadron>(PresentationEntityFactoryControllerSettings.Instance.PresentationSquadronPrefab, this.entityFactoryTransform);
            presentationSquadron.SquadronInfo = squadronInfo;
            presentationSquadron.SimulationEntityGuid = squadronInfo.SimulationEntityGUID;
            presentationSquadron.EmpireIndex = squadronInfo.EmpireIndex;
            presentationSquadron.name = string.Format(PresentationEntityFactoryController.SquadronNameFormat, presentationSquadron.SimulationEntityGuid, presentationSquadron.EmpireIndex);
            if (!squadronInfo.IsInAction)
            {
                if (squadronInfo.HealthRatio <= FixedPoint.Zero)
                {
                    Diagnostics.LogError("Trying to generate squadron #{0} with invalid health ratio {1}", new object[]
                    {
                        squadronInfo.SimulationEntityGUID,
                        squadronInfo.HealthRatio
                    });
                }
                presentationSquadron.TeleportToPosition(new WorldPosition(squadronInfo.TileIndex));
                presentationSquadron.CreatePresentationUnit();
            }
            return presentationSquadron;
        }

        /// <summary>
        /// Both consumers get the snapshot's atmosphere pollution level plus one, so a snapshot
        /// level of 0 is sent as 1.
        /// </summary>
        private void SynchronizePollutionInfo()
        {
            MercuryLight mercuryLight = MercuryLight.Instance;
            PollutionPostProcessVolumes pollutionPostProcess = PollutionPostProcessVolumes.Instance;
            int globalPollutionLevel = Snapshots.PollutionSnapshot.PresentationData.AtmospherePollutionLevel + 1;
            mercuryLight.GlobalPollutionLevel = globalPollutionLevel;
            pollutionPostProcess.GlobalPollutionLevel = globalPollutionLevel;
        }

        private void SynchronizeGlobalEraInfo()
        {
            FxEvolverDescriptorLevelBuildSelector.UpdateGlobalEra(Snapshots.GameSnapshot.PresentationData.GlobalEraIndex);
        }

        /// <summary>
        /// Runs every sync in a fixed order, with settlements first so districts created or moved
        /// in the same pass can find their owner. Only after all syncs are lastFrame and
        /// lastEmpireIndex recorded, so each sync compares against the previous notification's
        /// values. Recording them earlier would make every frame check and start flag see the
        /// current pass.
        /// </summary>
        private void GameSnapshot_PresentationDataChanged()
        {
            if (Presentation.PresentationEntityMeshController == null)
            {
                return;
            }
            // On a new turn, army movement histories are reset before SynchronizeArmyInfo runs.
            if (this.lastTurn != Snapshots.GameSnapshot.PresentationData.CurrentTurn)
            {
                this.ResetArmyInfo();
                this.lastTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            }
            this.SynchronizeSettlementInfo();
            this.SynchronizeDistrictInfo();
            this.SynchronizeArmyInfo(false);
            this.SynchronizeSquadronInfo();
            this.SynchronizeConstructionInfo(false);
            this.SynchronizeCuriosityInfo();
            this.SynchronizeSpawnPointInfo();
            this.SynchronizeRoundHouseInfo();
            this.SynchronizeJettyInfo();
            this.SynchronizePollutionInfo();
            this.SynchronizeGlobalEraInfo();
            // lastFrame comes from the sandbox snapshot's frame, and the per-kind array frames are
            // checked against it.
            this.lastFrame = Snapshots.SandboxSnapshot.PresentationData.Frame;
            this.lastEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        }

        /// <summary>
        /// Releases each non-null entity with the OnQuit policy and nulls its slot, leaving the
        /// array itself in place.
        /// </summary>
        private void ReleasePresentationEntityArray<T>(T[] presentationEntityArray) where T : PresentationEntity
        {
            int entityCount = presentationEntityArray.Length;
            for (int i = 0; i < entityCount; i++)
            {
                if (presentationEntityArray[i] != null)
                {
                    presentationEntityArray[i].Release(PresentationEntity.ReleasePolicy.OnQuit);
                    presentationEntityArray[i] = default(T);
                }
            }
        }

        private void ReleasePresentationEntityArray(PresentationSettlement[] presentationEntityArray)
        {
            int entityCount = presentationEntityArray.Length;
            for (int i = 0; i < entityCount; i++)
            {
                if (presentationEntityArray[i] != null)
                {
                    presentationEntityArray[i].Release(PresentationEntity.ReleasePolicy.OnQuit);
                    presentationEntityArray[i] = null;
                }
            }
        }
    }
}
