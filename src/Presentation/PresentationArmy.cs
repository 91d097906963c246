/*
 * Plays one army on the map from simulation snapshots. It copies the army's linked path nodes into
 * a local position history and replays that history as tile-by-tile pawn movement or delayed
 * teleports, keeping pawn meshes, visibility, action animations and unit voices in line with the
 * latest ArmyInfo. UpdateMovementHistory appends newly terminated path nodes and starts movement.
 * ResetMovementHistory and TeleportToPosition handle a broken link between the old and new paths.
 * OnPresentationUnitTileReached advances currentIndexInHistory as pawns arrive. Work that needs
 * loaded pawns is recorded in flags (doUpdateMesh, doMoveWhenReady, doTeleport) and retried on
 * each OnUpdate until the pawns are ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using static Cyrotor.Diagnostics;
using ArmyPathNodeTransition = Cyrotor.Mercury.Simulation.TransitionFlags;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationArmy : PresentationUnitHolder
    {
        public bool IsReady { get; private set; }

        /// <summary>
        /// Hover feedback is suppressed while pawns are being rebuilt, while the army is locked by
        /// a battle, or while the current cursor previews a bombardment.
        /// </summary>
        public override bool CanShowHoveredFeedback => base.CanShowHoveredFeedback
                                                && IsReady
                                                && !IsLockedByBattle
                                                && !(Presentation.PresentationCursorController.CurrentCursor is ICursorWithBombardPreview);

        /// <summary>
        /// Index into the snapshot's ArmyPathNode array of the last node already copied into
        /// positionHistory; -1 means none, so UpdateMovementHistory walks back to the head of the
        /// path.
        /// </summary>
        private int lastTerminatedPathNodeIndex = -1;
        /// <summary>
        /// Step of positionHistory the pawns stand on; earlier steps are already traversed and are
        /// shifted out by ResetMovementHistory.
        /// </summary>
        private int currentIndexInHistory;

        private AStarResults positionHistory;
        /// <summary>
        /// When set, the next history step is reached by jumping; teleportWaitingTime counts scaled
        /// time up to 1 before the jump happens in UpdateTeleportation.
        /// </summary>
        private bool doTeleport;
        private float teleportWaitingTime;

        [NonSerialized]
        public int EmpireIndex;
        [NonSerialized]
        public int MoveFrame = -1;

        /// <summary>
        /// A negative value means no override; GetHealthRatio returns this value whenever it is
        /// zero or more.
        /// </summary>
        [NonSerialized]
        public float HealthRatioOverride = -1f;
        [NonSerialized]
        public bool IsMovementLocked;
        [NonSerialized]
        public bool IsLockedByBattle;

        public ArmyInfo ArmyInfo;
        public bool NeedsUpdateMesh;
        /// <summary>
        /// Bit set of hide reasons; the pawns stay hidden while any bit is set, whatever the fog
        /// says.
        /// </summary>
        private PresentationHideFlags hiddenFlags;

        /// <summary>
        /// Scratch buffers reused by GetEnemyNeighbours so it does not allocate; the returned list
        /// is this same instance, and its contents are replaced by the next call.
        /// </summary>
        private List<PresentationUnit> workingNeighbourUnits = new List<PresentationUnit>(6);
        private WorldPosition[] workingNeighbourPositions = new WorldPosition[6];

        /// <summary>
        /// ArmyInfo as seen on the previous OnUpdate, compared with the current one to detect state
        /// changes that trigger voice lines.
        /// </summary>
        private ArmyInfo previousArmyInfo;

        /// <summary>
        /// Pending-work flags: doMoveWhenReady and the doUpdateMesh group are set by callers and
        /// cleared once the pawns are loaded enough to act on them.
        /// </summary>
        private bool doMoveWhenReady;
        private bool doUpdateMesh;
        private bool doUpdateMeshUseSeaPawn;
        private bool doUpdateMeshIsInBattle;

        /// <summary>
        /// The argument is true after a teleport and otherwise mirrors isLastTile from the
        /// tile-reached callback.
        /// </summary>
        public event Action<bool> PositionChanged;

        /// <summary>
        /// Snaps the army to the snapshot tile without rebuilding pawns or raising PositionChanged.
        /// The current path node is marked as consumed, so later history updates continue from it
        /// instead of replaying the path.
        /// </summary>
        public void ResetPositionOnArmyChanged(ref ArmyInfo armyInfo)
        {
            StopMovement();
            MoveFrame = armyInfo.MoveFrame;
            lastTerminatedPathNodeIndex = armyInfo.ArmyPathNodeCurrentIndex;
            // The history is cleared only when it holds steps; otherwise the index is left
            // untouched.
            if (positionHistory.StepCount > 0)
            {
                currentIndexInHistory = 0;
                positionHistory.Clear();
            }
            UpdatePosition(new WorldPosition(armyInfo.TileIndex));
        }

        /// <summary>
        /// Drops already traversed steps, then checks that the snapshot's current path still links
        /// back to the last consumed node. Example: StepCount 5 with currentIndexInHistory 3 copies
        /// steps 3 and 4 to slots 0 and 1, leaving StepCount 2 and index 0.
        /// </summary>
        public void ResetMovementHistory(ref ArmyInfo armyInfo)
        {
            if (currentIndexInHistory > 0)
            {
                int newStepCount = positionHistory.StepCount - currentIndexInHistory;
                Array.Copy(positionHistory.Steps, currentIndexInHistory, positionHistory.Steps, 0, newStepCount);
                currentIndexInHistory = 0;
                positionHistory.StepCount = newStepCount;
            }

            // No current path node means no path, so the consumed marker is forgotten and the next
            // path is read from its head.
            if (armyInfo.ArmyPathNodeCurrentIndex < 0)
            {
                lastTerminatedPathNodeIndex = -1;
                return;
            }

            if (armyInfo.ArmyPathNodeCurrentIndex != lastTerminatedPathNodeIndex)
            {
                ArmyPathNode[] armyPathNodes = Snapshots.GameSnapshot.PresentationData.ArmyPathNode.Data;

                int index = armyInfo.ArmyPathNodeCurrentIndex;
                // Walks back through PreviousPathNodeIndex until it reaches the consumed node or
                // the head. With the chain 2 <- 4 <- 7 and last consumed 4, it stops at 4 and the
                // new path simply continues the history. With last consumed 9, it ends at head 2.
                while (armyPathNodes[index].PreviousPathNodeIndex >= 0
                    && index != lastTerminatedPathNodeIndex)
                {
                    index = armyPathNodes[index].PreviousPathNodeIndex;
                }

                if (index == lastTerminatedPathNodeIndex)
                {
                    // Come from history
                    return;
                }
                else
                {
                    // Didn't find any path node equal to lastTerminatedPathNodeIndex !
                    int lastComputedPosition;
                    if (positionHistory.StepCount > 0)
                    {
                        lastComputedPosition = positionHistory.Steps[positionHistory.StepCount - 1].TileIndex;
                    }
                    else
                    {
                        lastComputedPosition = TileIndex;
                    }

                    // If the head of the new path is the tile the history already ends on,
                    // UpdateMovementHistory can restart from that head. It finds the history
                    // non-empty, so it does not re-add the head and only appends the nodes after
                    // it.
                    if (armyPathNodes[index].TileIndex == lastComputedPosition)
                    {
                        // Current position was already computed, don't need to start movement (happens when the start node of path was modified)
                        lastTerminatedPathNodeIndex = -1;
                        return;
                    }

                    // We missed a turn or a gap occurred. Teleport
                    TeleportToPosition(ref armyInfo);
                }
            }
        }

        /// <summary>
        /// Used when continuity is lost. It stops pawns, drops the whole history, places the army
        /// on the snapshot tile and marks the current node as consumed. The pawns are then rebuilt
        /// if the naval state changed, or told about the teleport, and listeners get
        /// PositionChanged(true).
        /// </summary>
        public void TeleportToPosition(ref ArmyInfo armyInfo)
        {
            StopMovement();
            MoveFrame = armyInfo.MoveFrame;
            lastTerminatedPathNodeIndex = armyInfo.ArmyPathNodeCurrentIndex;
            if (positionHistory.StepCount > 0)
            {
                currentIndexInHistory = 0;
                positionHistory.Clear();
            }
            UpdatePosition(new WorldPosition(armyInfo.TileIndex));

            if (PresentationUnit != null)
            {
                // Check if a embarkation happened
                bool isNaval = (byte)(ArmyInfo.ArmyFlags & ArmyFlags.NavalTransportArmy) == (byte)ArmyFlags.NavalTransportArmy;
                if (isNaval != PresentationUnit.IsNaval)
                {
                    PresentationUnit.UpdatePawns(isNaval);
                }
                else
                {
                    PresentationUnit.OnTeleportation();
                }
            }

            PositionChanged?.Invoke(true);
        }

        /// <summary>
        /// Appends snapshot path nodes that the simulation has terminated to positionHistory and
        /// starts pawn movement if a step lies ahead. MoveFrame is copied even when there is no
        /// path.
        /// </summary>
        public void UpdateMovementHistory(ref ArmyInfo armyInfo)
        {
            MoveFrame = armyInfo.MoveFrame;
            if (armyInfo.ArmyPathNodeCurrentIndex < 0)
            {
                return;
            }

            ArmyPathNode[] armyPathNodes = Snapshots.GameSnapshot.PresentationData.ArmyPathNode.Data;

            // Fill from current index to reachable next tiles
            if (lastTerminatedPathNodeIndex < 0)
            {
                int index = armyInfo.ArmyPathNodeCurrentIndex;
                while (armyPathNodes[index].PreviousPathNodeIndex >= 0)
                {
                    index = armyPathNodes[index].PreviousPathNodeIndex;
                }
                lastTerminatedPathNodeIndex = index;
            }
            // An empty history is seeded with the consumed node itself, so step 0 is always the
            // tile the movement starts from.
            if (positionHistory.StepCount == 0)
            {
                ref ArmyPathNode armyPathNode = ref armyPathNodes[lastTerminatedPathNodeIndex];
                positionHistory.Add(armyPathNode.TileIndex, armyPathNode.PathfindResultTransitionCost,
                        armyPathNode.TurnToReach, armyPathNode.LastComputedTransition, armyPathNode.LastComputedDestinationFlags);
            }

            int nextPathNodeIndex;
            // Follows NextPathNodeIndex while nodes are Terminated, stopping at the first pending
            // node or at -1. Example: head 2 -> 4 -> 7 where 7 is not terminated adds tiles of 2
            // and 4, leaves lastTerminatedPathNodeIndex at 4, and the next call resumes at 7.
            for (nextPathNodeIndex = armyPathNodes[lastTerminatedPathNodeIndex].NextPathNodeIndex;
                    nextPathNodeIndex >= 0 && armyPathNodes[nextPathNodeIndex].ArmyPathNodeStatus == ArmyPathNodeStatus.Terminated;
                    nextPathNodeIndex = armyPathNodes[nextPathNodeIndex].NextPathNodeIndex)
            {
                ref ArmyPathNode armyPathNode = ref armyPathNodes[nextPathNodeIndex];
                positionHistory.Add(armyPathNode.TileIndex, armyPathNode.PathfindResultTransitionCost,
                        armyPathNode.TurnToReach, armyPathNode.LastComputedTransition, armyPathNode.LastComputedDestinationFlags);
                lastTerminatedPathNodeIndex = nextPathNodeIndex;
            }
            // Movement is started only when at least one step exists beyond the one the pawns
            // stand on.
            if (currentIndexInHistory < positionHistory.StepCount - 1)
            {
                DoStartMoveAlong();
            }
        }

        /// <summary>
        /// Called each time the pawns arrive on a tile. The history index is incremented before the
        /// base handler runs. At the final step the animation state is refreshed. If the following
        /// step is a teleport, the jump is scheduled with a zero wait, so UpdateTeleportation waits
        /// a full unit of scaled time.
        /// </summary>
        public override void OnPresentationUnitTileReached(int oldTileIndex, int newTileIndex, bool isLastTile)
        {
            currentIndexInHistory++;
            base.OnPresentationUnitTileReached(oldTileIndex, newTileIndex, isLastTile);

            // Move the Army if we're not stopped
            if (currentIndexInHistory >= positionHistory.StepCount - 1)
            {
                PresentationUnit.UpdatePawnsAnimationMetaState();
            }
            else if ((positionHistory.Steps[currentIndexInHistory + 1].Transition & ArmyPathNodeTransition.Teleport) != 0)
            {
                doTeleport = true;
                teleportWaitingTime = 0f;
            }

            PositionChanged?.Invoke(isLastTile);
        }

        /// <summary>
        /// Diagnostic text of the movement state.
        /// </summary>
        public string PrintCurrentPath()
        {
            return $"LastTerminated={lastTerminatedPathNodeIndex}. CurrentHistoryIndex={currentIndexInHistory}. HistoryCount={positionHistory.StepCount}\nHistory={positionHistory.ToString()}";
        }

        /// <summary>
        /// Returns the last recorded tile of the history, or the current tile when the history is
        /// empty.
        /// </summary>
        public int GetEndOfCurrentArmyPath()
        {
            if (positionHistory.StepCount == 0)
            {
                return TileIndex;
            }
            return positionHistory.Steps[positionHistory.StepCount - 1].TileIndex;
        }

        /// <summary>
        /// Scans every army slot and returns false as soon as a hostile army is exactly one tile
        /// away. An army on the same tile is at distance 0 and is not counted. It returns true only
        /// after the whole list has been checked.
        /// </summary>
        public override bool IsSafe()
        {
            WorldPosition thisArmyTile = WorldPosition;
            ArmyInfo[] armyInfoList = Snapshots.GameSnapshot.PresentationData.ArmyInfo;

            int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
            for (int i = 0, length = armyInfoList.Length; i < length; ++i)
            {
                ref ArmyInfo armyInfo = ref armyInfoList[i];
                // Free pool slots, or slots without a simulation entity, are skipped.
                if (armyInfo.PoolAllocationIndex >= 0 && armyInfo.SimulationEntityGUID != 0)
                {
                    int empireIndex = armyInfo.EmpireIndex;

                    // Only check for foreign armies
                    if (empireIndex != EmpireIndex)
                    {
                        // Only care for at War armies (or not covered by all empires, such as GoodyHuts)
                        if (empireIndex >= numberOfMajorEmpires
                        || Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[empireIndex].Agreements.MilitaryAgreementLevel <= (byte)EMilitaryAgreementLevel.WarMode)
                        {
                            // Check if we're next to it
                            WorldPosition foreignArmyPosition = new WorldPosition(armyInfoList[i].TileIndex);
                            if (foreignArmyPosition.GetDistance(thisArmyTile) == 1)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // We didn't find any Army in Range
            return true;
        }

        /// <summary>
        /// Collects loaded pawn units of hostile armies adjacent to fromTile, using the same
        /// hostility rule as IsSafe. The presentation entity is read at the same index i as the
        /// ArmyInfo slot. Missing or unloaded entities are skipped.
        /// </summary>
        public override List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile)
        {
            workingNeighbourUnits.Clear();
            fromTile.GetNeighbours(ref workingNeighbourPositions);
            int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
            
            ArmyInfo[] armyInfoList = Snapshots.GameSnapshot.PresentationData.ArmyInfo;

            for (int i = 0, length = armyInfoList.Length; i < length; ++i)
            {
                if (armyInfoList[i].PoolAllocationIndex >= 0 && armyInfoList[i].SimulationEntityGUID != 0)
                {
                    byte empireIndex = armyInfoList[i].EmpireIndex;

                    // Only check for foreign armies
                    if (empireIndex != EmpireIndex)
                    {
                        if (armyInfoList[i].EmpireIndex >= numberOfMajorEmpires 
                        || Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[(int)empireIndex].Agreements.MilitaryAgreementLevel <= (byte)EMilitaryAgreementLevel.WarMode)
                        {
                            WorldPosition position = new WorldPosition(armyInfoList[i].TileIndex);

                            // Only care about current position and tiles just next to us
                            if (position.GetDistance(fromTile) == 1)
                            {
                                PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.PresentationArmyEntities[i];
                                if (presentationArmy != null && presentationArmy.PresentationUnit != null
                                    && (presentationArmy.PresentationUnit.IsLoaded))
                                {
                                    workingNeighbourUnits.Add(presentationArmy.PresentationUnit);
                                }
                            }
                        }
                    }
                }
            }

            return workingNeighbourUnits;
        }

        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = PresentationEntity.PriorityArmy;
            // Only a ready army that is not locked by battle and has a unit can be hovered.
            hoverable = IsReady && !IsLockedByBattle && PresentationUnit != null;
        }

        public override Transform GetPawnsContainer()
        {
            return pawnsContainer;
        }

        /// <summary>
        /// A swapped-in unit whose pawns are already loaded makes the army ready at once and
        /// applies visibility.
        /// </summary>
        public override void SwapPresentationUnitOwner(PresentationUnit presentationUnit)
        {
            base.SwapPresentationUnitOwner(presentationUnit);
            if (PresentationUnit != null && PresentationUnit.IsLoaded)
            {
                IsReady = true;
                UpdatePawnsVisibility();
            }
        }

        /// <summary>
        /// Requests a pawn rebuild. In battle with loaded pawns, the GameObject is only deactivated
        /// and NeedsUpdateMesh stays true. Otherwise the pawns are released, the parameters are
        /// stored and one attempt is made at once. UpdateMesh retries on each OnUpdate until the
        /// unit loads.
        /// </summary>
        public void DoUpdateMesh(bool isInBattle, bool useSeaPawn)
        {
            NeedsUpdateMesh = true;

            if (isInBattle && PresentationUnit != null && PresentationUnit.IsLoaded)
            {
                GameObject.SetActive(false);
                return;
            }

            // Clearing IsReady makes visibility updates and action animations skip the army while
            // its pawns are rebuilt.
            IsReady = false;
            if (PresentationUnit != null)
            {
                PresentationUnit.ReleasePawns();
            }

            doUpdateMesh = true;
            doUpdateMeshUseSeaPawn = useSeaPawn;
            doUpdateMeshIsInBattle = isInBattle;
            UpdateMesh();
        }

        public override string ToString()
        {
            return base.name;
        }
        /// <summary>
        /// The old tile and world position are captured before the base call moves the transform,
        /// so the displacement can be measured afterwards.
        /// </summary>
        public override void UpdatePosition(WorldPosition worldPosition)
        {
            int oldTileIndex = WorldPosition.ToTileIndex();
            int newTileIndex = worldPosition.ToTileIndex();
            Vector3 oldPosition = transform.position;
            base.UpdatePosition(worldPosition);
            Vector3 newPosition = transform.position;
            if (pawnsContainer != null)
            {
                // Reparenting with worldPositionStays true keeps the pawns where they are, so they
                // do not jump with the army's transform.
                pawnsContainer.SetParent(Transform.parent, true);
                
                // Don't try to smooth things out if we're teleporting
                if (!doTeleport)
                {
                    Vector3 translationVector = Vector3.zero;
                    // Smoothen pawn position
                    ref WorldPatch newWorldPatch = ref Presentation.PresentationWorldController.GetWorldPatchAtPosition(newTileIndex);
                    ref WorldPatch oldWorldPatch = ref Presentation.PresentationWorldController.GetWorldPatchAtPosition(oldTileIndex);
                    // When the move crosses into another world patch and the x jump exceeds the
                    // world threshold, the pawn container is shifted by the same vector. Example:
                    // a jump of 400 on x with a threshold of 200 moves the pawns by the full 400
                    // as well, instead of letting them walk across it.
                    if (newWorldPatch.GameObject != oldWorldPatch.GameObject)
                    {
                        translationVector = newPosition - oldPosition;
                        float worldThreshold = Presentation.PresentationWorldController.GetWorldThreshold();
                        if (Mathf.Abs(translationVector.x) > worldThreshold)
                        {
                            pawnsContainer.Translate(translationVector);
                        }
                    }
                }

            }

            // Visibility depends on the new tile's fog, so it is refreshed only once pawns exist.
            if (IsReady)
            {
                UpdatePawnsVisibility();
            }
        }

        /// <summary>
        /// Builds the unit and pawns from the leader and naval transport definitions in ArmyInfo,
        /// choosing naval pawns when the transport flag is set. The army is then marked ready and
        /// its visibility is applied.
        /// </summary>
        public override void CreatePresentationUnit()
        {
            InstantiatePawnsContainer();

            PresentationUnit = new PresentationUnit(this, ArmyInfo.EmpireIndex);
            PresentationUnit.SetUnitDefinition(ArmyInfo.LeaderUnitDefinitionName);
            PresentationUnit.VisualAffinityName = ArmyInfo.LeaderVisualAffinityName;

            PresentationUnit.SetNavalTransportDefinition(ArmyInfo.NavalTransportDefinitionName);
            bool isNaval = (byte)(ArmyInfo.ArmyFlags & ArmyFlags.NavalTransportArmy) != 0;
            PresentationUnit.UpdatePawns(isNaval);

            PresentationUnit.UpdatePawnsAnimationMetaState();

            IsReady = true;
            UpdatePawnsVisibility();
        }

        /// <summary>
        /// Plays a reaction on each pawn that fits the action and what the pawn can animate. Armies
        /// that are not ready are ignored. The delay selector given to ForceTriggerWithUnitDelay
        /// depends on UseDisciplinedVariation.
        /// </summary>
        public void DoPlayActionAnim(ArmyActionType actionType)
        {
            if (!IsReady)
            {
                return;
            }

            for (int i = PresentationUnit.Pawns.Count, k = 0; k < i; k++)
            {
                PresentationPawn pawn = PresentationUnit.Pawns[k];
                int unitId = (PresentationUnit.PresentationUnitDefinition.CoordinationValues.UseDisciplinedVariation)
                    ? 10
                    : 9;
                switch (actionType)
                {
                    case ArmyActionType.Attack:
                    case ArmyActionType.AssaultCity:
                    case ArmyActionType.ForceMove:
                        // Attack-capable pawns play the attack variation; other pawns fall back to
                        // a random idle alternative if they have one.
                        if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.Attack) != 0)
                        {
                            pawn.IdleAltFSM.ForceTriggerWithUnitDelay(unitId);
                        }
                        else if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.UnitIdleAlt) != 0)
                        {
                            pawn.IdleAltFSM.ForceTriggerWithUnitDelay(-1); // random idle alt
                        }

                        break;

                    // For military-only city captures and razes, idle alternatives are stopped
                    // first. Pawns able to defend then start a front protect animation; otherwise
                    // the same attack and idle fallbacks apply.
                    case ArmyActionType.AttackCityCaptureMilitaryOnly:
                    case ArmyActionType.AttackCityRazeMilitaryOnly:
                    case ArmyActionType.AssaultCityCaptureMilitaryOnly:

                        pawn.StopIdleAlt();

                        if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.Defend) != 0)
                        {
                            ProtectAnimationType protectAnimationType = ProtectAnimationType.Front;
                            pawn.ProtectFSM.Start(
                                (int) protectAnimationType,
                                pawn.FighterSubPawns,
                                null,
                                true,
                                true,
                                0f,
                                TagMatchType.CurrentState
                            );
                        }
                        else if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.Attack) != 0)
                        {
                            pawn.IdleAltFSM.ForceTriggerWithUnitDelay(unitId);
                        }
                        else if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.UnitIdleAlt) != 0)
                        {
                            pawn.IdleAltFSM.ForceTriggerWithUnitDelay(-1);
                        }

                        break;

                    // Protecting a city ends any running protect animation on pawns that can
                    // defend.
                    case ArmyActionType.ProtectCity:
                        if (((ulong)pawn.AnimationCapabilitiesAny & (ulong)AnimationCapabilities.Defend) != 0)
                        {
                            pawn.ProtectFSM.Stop();
                        }

                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Sources are tried in order: the override, this army's own ArmyInfo when it carries an
        /// entity GUID, then a lookup of the snapshot by entity GUID. If all fail, it logs a
        /// warning and returns 0.
        /// </summary>
        public override float GetHealthRatio()
        {
            if (HealthRatioOverride >= 0)
            {
                return HealthRatioOverride;
            }

            if (ArmyInfo.SimulationEntityGUID != 0)
            {
                return (float)ArmyInfo.HealthRatio;
            }

            GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
            int indexInArmyInfo = presentationData.GetIndexForArmy(this.SimulationEntityGuid);
            if (indexInArmyInfo >= 0)
            {
                return presentationData.ArmyInfo.Data[indexInArmyInfo].HealthRatio;
            }
            else
            {
                LogWarning($"Couldn't find any valid {nameof(ArmyInfo)} for {nameof(PresentationArmy)}#{SimulationEntityGuid}.");
            }

            return 0;
        }

        /// <summary>
        /// Adds or removes one hide reason and refreshes visibility only when the bit set actually
        /// changes. Example: with flags A, hiding by B gives A|B; then un-hiding A leaves B, so the
        /// army stays hidden.
        /// </summary>
        public void SetHiddenByFlag(bool hidden, PresentationHideFlags flag)
        {
            Log($"[Preview] {nameof(PresentationArmy)} {PresentationUnit?.UnitDefinition.Name.ToString() ?? gameObject.name} #{SimulationEntityGuid} {nameof(SetHiddenByFlag)} started, hidden: {hidden}, flags: {flag} (current flags: {hiddenFlags})");

            if (hidden)
            {
                // already hidden with this flag.
                if ((hiddenFlags & flag) != 0)
                {
                    return;
                }

                hiddenFlags |= flag;
            }
            else
            {
                // already not hidden with this flag.
                if ((hiddenFlags & flag) == 0)
                {
                    return;
                }

                hiddenFlags &= ~flag;
            }

            UpdatePawnsVisibility();

            Log($"[Preview] {nameof(PresentationArmy)} {PresentationUnit?.UnitDefinition.Name.ToString() ?? gameObject.name} #{SimulationEntityGuid} {nameof(SetHiddenByFlag)} finished (current flags: {hiddenFlags})");
        }

        internal void TriggerPawnRelease(ReleaseType releaseType)
        {
            // Only some release types play the death animation; see IsReleaseTypeTriggerDeathAnim.
            bool isReleaseTypeTriggerDeathAnim = IsReleaseTypeTriggerDeathAnim(releaseType);
            PresentationUnit?.TriggerRelease(isReleaseTypeTriggerDeathAnim);
        }

        /// <summary>
        /// Computes whether the pawns show. Armies of the local empire are always visible. Other
        /// armies need their tile visible and, when they can turn invisible, their tile detected.
        /// Any hide flag hides the army regardless.
        /// </summary>
        internal void UpdatePawnsVisibility()
        {
            if (PresentationUnit == null 
            || !IsReady
            || Presentation.PresentationVisibilityController == null)
            {
                return;
            }

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            bool isLocalEmpire = EmpireIndex == localEmpireIndex;
            bool isVisible = isLocalEmpire || Presentation.PresentationVisibilityController.IsTileVisible(TileIndex);
            bool isTileDetected = false;
            if (isVisible && ArmyInfo.InvisibilityAvailability == UnitTagAvailability.Available && !isLocalEmpire)
            {
                isVisible &= Presentation.PresentationVisibilityController.IsTileDetected(TileIndex);
                isTileDetected = true;
            }

            isVisible &= hiddenFlags == PresentationHideFlags.None;
            PresentationVisualStatus visualStatus = PresentationVisualStatus.Standard;
            PresentationVisualStatus newVisualStatus = isVisible ? visualStatus : PresentationVisualStatus.Hidden;

            // The reveal sound plays only when pawns go from hidden to shown on a tile whose
            // detection was checked, so an invisible army coming into view makes a sound and
            // ordinary fog changes do not.
            if (!PresentationUnit.IsVisible & isVisible & isTileDetected)
            {
                PlayStealthRevealSound();
            }

            PresentationUnit.SetVisualStatus(newVisualStatus);
        }

        /// <summary>
        /// Plays at most one voice line per update, for the first state change found in this order:
        /// auto-explore on, defending, awake, sentry. Voices play only for the local empire, but
        /// previousArmyInfo is updated for every army. The early return skips that update.
        /// </summary>
        private void UpdateArmyActionUnitVoices()
        {
            if (Snapshots.GameSnapshot is null
                || Snapshots.GameSnapshot.PresentationData is null)
            {
                return;
            }

            // Don't bother playing unit voices for armies that don't belong to the local empire
            if (this.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
            {
                if (!this.previousArmyInfo.AutoExplore && this.ArmyInfo.AutoExplore)
                {
                    this.PlayUnitVoice(UnitVoiceKey.Explore);
                }
                else if (this.previousArmyInfo.AwakeState != AwakeState.Defending && this.ArmyInfo.AwakeState == AwakeState.Defending)
                {
                    this.PlayUnitVoice(UnitVoiceKey.Defend);
                }
                else if (this.previousArmyInfo.AwakeState != AwakeState.Awake && this.ArmyInfo.AwakeState == AwakeState.Awake)
                {
                    this.PlayUnitVoice(UnitVoiceKey.Wake);
                }
                else if (this.previousArmyInfo.AwakeState != AwakeState.Sentry && this.ArmyInfo.AwakeState == AwakeState.Sentry)
                {
                    this.PlayUnitVoice(UnitVoiceKey.Sleep);
                }
            }

            this.previousArmyInfo = this.ArmyInfo;
        }

        /// <summary>
        /// The mesh is processed first so a unit that has just loaded can begin a pending move or
        /// teleport in the same frame.
        /// </summary>
        internal override void OnUpdate()
        {
            UpdateMesh();
            UpdateWaitForReadyToMove();
            UpdateTeleportation();

            this.UpdateArmyActionUnitVoices();

            base.OnUpdate();
        }

        /// <summary>
        /// Unsubscribes from visibility changes, releases the unit and destroys the separately
        /// parented pawn container, which is not a child of this object.
        /// </summary>
        protected void OnDestroy()
        {
            if (Presentation.PresentationVisibilityController != null)
            {
                Presentation.PresentationVisibilityController.PresentationArmyVisibilityDataChanged -= OnVisibilityDataChanged;
            }

            if (PresentationUnit != null)
            {
                PresentationUnit.Release();
                PresentationUnit = null;
            }

            if (pawnsContainer != null)
            {
                Destroy(pawnsContainer.gameObject);
            }

            IsReady = false;

            workingNeighbourPositions = null;
            workingNeighbourUnits = null;
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Waits one frame at a time until the visibility controller exists.
            while (Presentation.PresentationVisibilityController == null)
            {
                yield return null;
            }

            // Subscribed after the base start once the controller exists; OnDestroy unsubscribes,
            // and UpdatePawnsVisibility exits early if the controller is gone.
            Presentation.PresentationVisibilityController.PresentationArmyVisibilityDataChanged += OnVisibilityDataChanged;
            // Applies the current visibility once, because no change event may arrive soon after
            // subscribing.
            OnVisibilityDataChanged();
        }

        /// <summary>
        /// While a rebuild is pending, asks the unit to load pawns, using sea pawns only when
        /// requested and not in battle. It checks IsLoaded again because loading may finish inside
        /// UpdatePawns. Without a unit the request stays pending.
        /// </summary>
        private void UpdateMesh()
        {
            if (doUpdateMesh)
            {
                if (PresentationUnit == null)
                {
                    return;
                }

                if (!PresentationUnit.IsLoaded)
                {
                    PresentationUnit.UpdatePawns(doUpdateMeshUseSeaPawn && !doUpdateMeshIsInBattle);
                }

                if (PresentationUnit.IsLoaded)
                {
                    doUpdateMesh = false;
                    OnReadyToUpdateMesh(doUpdateMeshIsInBattle);
                }
            }
        }
        /// <summary>
        /// Marks the army ready. In battle the GameObject is hidden and NeedsUpdateMesh stays true;
        /// otherwise visibility and animation state are refreshed and the request is cleared.
        /// </summary>
        private void OnReadyToUpdateMesh(bool isInBattle)
        {
            IsReady = true;

            if (isInBattle)
            {
                GameObject.SetActive(false);
                return;
            }

            UpdatePawnsVisibility();
            PresentationUnit.UpdatePawnsAnimationMetaState();
            NeedsUpdateMesh = false;
        }

        /// <summary>
        /// Needs a step after currentIndexInHistory. A teleport step starts with a wait of 0.5, so
        /// the jump comes after half a unit of scaled time, compared with a full unit when the
        /// teleport is set from the tile-reached callback. Other steps queue a walk and try to
        /// start it at once.
        /// </summary>
        private void DoStartMoveAlong()
        {
            if ((positionHistory.Steps[currentIndexInHistory + 1].Transition & ArmyPathNodeTransition.Teleport) != 0)
            {
                doTeleport = true;
                teleportWaitingTime = 0.5f;
            }
            else
            {
                doMoveWhenReady = true;
                UpdateWaitForReadyToMove();
            }
        }

        /// <summary>
        /// Starts or extends the pawn walk once the unit can take it. The request stays pending
        /// while a teleport waits, while pawns load, or while the current walk is in Finalize. A
        /// unit in Setup or MoveLoop gets the history swapped in only if CanModifyPawnsPath allows
        /// it.
        /// </summary>
        private void UpdateWaitForReadyToMove()
        {
            if (!doMoveWhenReady)
            {
                return;
            }

            if (doTeleport)
            {
                return;
            }

            if (PresentationUnit == null)
            {
                doMoveWhenReady = false;
                return;
            }

            if (!PresentationUnit.IsLoaded)
            {
                return;
            }

            bool hasToStartNewMove = false;
            bool hasToChangeMove = false;
            switch (PresentationUnit.MoveAlongTilesState)
            {
                case PresentationUnit.MoveAlongPathState.None:
                    hasToStartNewMove = true;
                    hasToChangeMove = false;
                    break;

                case PresentationUnit.MoveAlongPathState.Setup:
                case PresentationUnit.MoveAlongPathState.MoveLoop:
                    hasToStartNewMove = false;
                    hasToChangeMove = PresentationUnit.CanModifyPawnsPath();
                    break;

                case PresentationUnit.MoveAlongPathState.Finalize:
                    hasToStartNewMove = false;
                    hasToChangeMove = false;
                    break;

                default:
                    break;
            }

            if (!hasToStartNewMove && !hasToChangeMove)
            {
                return;
            }

            int totalStepCount = positionHistory.StepCount;
            // The request is cleared even when no step remains ahead, because there is nothing
            // left to walk.
            if (currentIndexInHistory < totalStepCount - 1)
            {
                if (hasToStartNewMove)
                {
                    PresentationUnit.DoMoveAlongTiles(ref positionHistory, currentIndexInHistory, null);
                }
                else if (hasToChangeMove)
                {
                    PresentationUnit.ChangeMoveTiles(ref positionHistory, currentIndexInHistory);
                }
            }

            doMoveWhenReady = false;
        }

        private void StopMovement()
        {
            if (PresentationUnit != null)
            {
                PresentationUnit.StopMovement();
            }
        }

        /// <summary>
        /// Performs a scheduled jump once pawns are loaded and standing still. It adds frame time
        /// scaled by the holder's timescale until the total reaches 1. It then moves one step,
        /// updates the pawns, and chains into the next step if any remain.
        /// </summary>
        private void UpdateTeleportation()
        {
            if (!doTeleport)
            {
                return;
            }

            if (PresentationUnit == null)
            {
                doTeleport = false;
                return;
            }

            if (!PresentationUnit.IsLoaded)
            {
                return;
            }

            if (PresentationUnit.MoveAlongTilesState != PresentationUnit.MoveAlongPathState.None)
            {
                return;
            }

            teleportWaitingTime += Time.deltaTime * PresentationUnit.PresentationEntityHolder.GetTimescale();
            if (teleportWaitingTime < 1f)
            {
                return;
            }
            doTeleport = false;

            currentIndexInHistory++;
            // The jump goes straight to the next history step without walking, and the step's tile
            // flags decide whether naval pawns are needed.
            int tileIndex = positionHistory.Steps[currentIndexInHistory].TileIndex;
            UpdatePosition(new WorldPosition(tileIndex));

            if (PresentationUnit != null)
            {
                // Check if a embarkation happened
                bool isNaval = ((int)positionHistory.Steps[currentIndexInHistory].TileFlags & 16) != 0;
                if (isNaval != PresentationUnit.IsNaval)
                {
                    PresentationUnit.UpdatePawns(isNaval);
                }
                else
                {
                    PresentationUnit.OnTeleportation();
                }
            }

            if (currentIndexInHistory < positionHistory.StepCount - 1)
            {
                DoStartMoveAlong();
            }
        }

        private void OnVisibilityDataChanged()
        {
            if (IsReady)
            {
                UpdatePawnsVisibility();
            }
        }

        /// <summary>
        /// Release types listed here make the pawns play their death animation when released; all
        /// others release without it.
        /// </summary>
        private bool IsReleaseTypeTriggerDeathAnim(ReleaseType releaseType)
        {
            switch (releaseType)
            {
                case ReleaseType.Killed:
                case ReleaseType.Traveled:
                case ReleaseType.Disappeared:
                case ReleaseType.Heal:
                case ReleaseType.Upgraded:
                    return true;
                default:
                    return false;
            }
        }
    }
}
