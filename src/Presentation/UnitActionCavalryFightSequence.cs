/*
 * Plays a cavalry charge between an attacking and a defending presentation unit. StartUnitAction
 * copies both units' pawn lists, builds the initial pawn pairs and creates one
 * PresentationUnitsFightData, which it registers with the controller and sets on both units. In
 * the Pairing state, UpdateUnitAction projects every living defender onto each attacker's charge
 * trajectory and ranks these hits by progress along the path. It then decides which attacker and
 * defender die in each pair, using kill budgets kept in the shared fight data, and queues one
 * chain of pawn actions per attacker. After that, updates in the Running state only advance those
 * pawn actions. A counter of trigger-cavalry-charge actions reaches the controller's
 * synchronization point once every registered charge animation has completed.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// LEGACY - The "attack" action is done by each pawn of the attacking unit against the closest enemy pawn.
    /// </summary>
    public class UnitActionCavalryFightSequence : UnitAction
    {
        #region Declarations
        /// <summary>
        /// Local state machine. UpdateUnitAction handles only Pairing and Running; it throws in any
        /// other state, including Creation before StartUnitAction has run and End after
        /// OnUnitActionEnd.
        /// </summary>
        private enum PresentationChoreographyActionMeleeFightSequenceState
        {
            None,
            Creation,
            Pairing,
            Running,
            End = 5
        }

        /// <summary>
        /// Cached comparison delegates, so the repeated AllocFreeSorter.Sort calls in
        /// DoSomeCavalryPairings reuse one delegate instead of converting the method group again on
        /// each call.
        /// </summary>
        private static readonly Cyrotor.AllocFreeSorter.CompareRef<CurvePawnInfos> CompareElementByProgressOnCurveDelegate = SortElementByProgressOnCurve;
        private static readonly Cyrotor.AllocFreeSorter.CompareRef<CurvePawnInfos> CompareElementByIncludedProgressOnCurveDelegate = SortElementByIncludedProgressOnCurve;

        // All pawns that will do the melee action.
        private List<PresentationPawn> attackerPawnsAlive;

        // All defenders pawns; including the ones that will not be killed.
        private List<PresentationPawn> defenderPawnsAlive;

        // Attacker pawns that haven't received a task assignment.
        private List<PresentationPawn> attackerAvailablePawns;

        // Defender pawns that haven't received a task assignment.
        private List<PresentationPawn> defenderAvailablePawns;

        // The number of pawn that will be killed in the attacking unit.
        private int attackerPawnsToKill;

        // The number of pawn that will be killed in the defending unit.
        private int defenderPawnsToKill;

        // Max number of enemy pawn that will be engaged in this action.
        private int maxActivePairCount;

        // All the pairs of enemy pawns that will engage simultaneously, each pair is fight location (position, angles).
        private List<PawnPair> pawnPairs;
        private List<PawnPair> fakePawnPairs;

        /// <summary>
        /// Copied from the fight sequence in CreateUnitAction. It is passed into every
        /// PawnCavalryFightSequence built during pairing.
        /// </summary>
        private bool isMoveAndAttack;
        /// <summary>
        /// When set, defenders neither look at their attacker nor take the ranged reply branch in
        /// AddPawnCavalryFightSequence.
        /// </summary>
        private bool defenderDoesNotRetaliate;

        // General data for an unit action fight.
        private PresentationUnitsFightData fightData;

        // State for the state machine.
        private PresentationChoreographyActionMeleeFightSequenceState localActionState;

        // Working data
        private float workingTotalPathLength;
        /// <summary>
        /// Scratch data overwritten by each ComputeSegmentInfos call. DoSomeCavalryPairings
        /// rebuilds it for every attacker's trajectory before reading it, and
        /// AddPawnCavalryFightSequence may rebuild it again to measure a path length.
        /// </summary>
        private MovementAnimationStateMachine.PathSegmentInfo[] workingSegmentInfos;

        // Number of pawn actions at custom FIGHT_ANIM_EXIT_TO_LOCO animation metastate.
        private int uncompletedTriggerCavalryChargeCount;

        /// <summary>
        /// Collects every fight sequence passed to AddPawnCavalryFightSequence. The index of a
        /// batch's first element in this list is used as that batch's pawn action sequence id.
        /// OnUnitActionEnd clears and nulls it.
        /// </summary>
        private List<PawnCavalryFightSequence> pawnCavalryFightSequences = new List<PawnCavalryFightSequence>();
        /// <summary>
        /// Maps a defender to the last attacker slated to die against it. When a later fight
        /// targets the same defender, the fight reads this attacker as PawnDeathToWait before the
        /// entry is overwritten.
        /// </summary>
        private Dictionary<PresentationPawn, PresentationPawn> fightByDefenders = new Dictionary<PresentationPawn, PresentationPawn>();
        /// <summary>
        /// Fights produced by DoSomeCavalryPairings in creation order. CreateFightSequences empties
        /// it as it groups the fights per attacker.
        /// </summary>
        private List<PawnCavalryFightSequence> fights = new List<PawnCavalryFightSequence>();
        /// <summary>
        /// One entry per (attacker, defender) projection, built by DoSomeCavalryPairings and sorted
        /// twice there.
        /// </summary>
        private List<CurvePawnInfos> curvePawnInfosList = new List<CurvePawnInfos>();
        /// <summary>
        /// Per attacker, indices into curvePawnInfosList after its final sort by progress. Those
        /// indices are only meaningful for that sort order.
        /// </summary>
        private Dictionary<PresentationPawn, List<int>> killIndexListByAttackers = new Dictionary<PresentationPawn, List<int>>();
        private List<PresentationPawn> pawnDeathCheckList = new List<PresentationPawn>();
        #endregion Declarations

        #region UnitAction API
        /// <summary>
        /// Only stores the outcome flags and kill counts from the simulation's fight sequence. Pawn
        /// lists and pairs are built later, in StartUnitAction.
        /// </summary>
        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);

            this.isMoveAndAttack = fightSequence.IsMoveAndAttack;
            this.defenderDoesNotRetaliate = fightSequence.DefenderDoesNotRetaliate;
            this.attackerPawnsToKill = fightSequence.AttackerPawnsToKill;
            this.defenderPawnsToKill = fightSequence.DefenderPawnsToKill;

            this.localActionState = PresentationChoreographyActionMeleeFightSequenceState.Creation;
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();

            // Init lists.
            this.attackerPawnsAlive = new List<PresentationPawn>(this.AttackerBattleUnit.PresentationUnit.Pawns);
            this.defenderPawnsAlive = new List<PresentationPawn>(this.DefenderBattleUnit.PresentationUnit.Pawns);
            this.attackerAvailablePawns = new List<PresentationPawn>(this.AttackerBattleUnit.PresentationUnit.Pawns);
            // The controller chooses the defender pawns open for assignment from the defending
            // unit, given how many defenders must die.
            this.defenderAvailablePawns = PresentationChoreographyController.GetDefenderAvailablePawns(this.DefenderBattleUnit, this.defenderPawnsToKill);

            // Gather pawn pairs needed for the action.
            this.maxActivePairCount = this.attackerAvailablePawns.Count;
            // DoSomeCavalryPairings later reads pawnPairs[attackerIndex] for every living
            // attacker, so this must produce at least as many pairs as there are attacker pawns.
            PresentationChoreographyController.FillInitialCavalryPawnPairing(this.AttackerBattleUnit, this.DefenderBattleUnit, ref attackerAvailablePawns, ref defenderAvailablePawns, this.maxActivePairCount, out pawnPairs, out this.fakePawnPairs);

            // The fight data takes the kill counts as its starting AttackersToKillRemaining and
            // DefendersToKillRemaining budgets. The pairing loop decrements these budgets as it
            // assigns deaths.
            this.fightData = new PresentationUnitsFightData(this.AttackerBattleUnit, this.DefenderBattleUnit, this.pawnPairs, this.attackerPawnsToKill, this.defenderPawnsToKill, this.attackerAvailablePawns, this.defenderAvailablePawns);

            PresentationChoreographyController.AddFightData(this.AttackerBattleUnit.SimulationEntityGuid, this.fightData);

            // Both units point at the same fight data instance, so budgets consumed during pairing
            // are seen through either unit.
            this.AttackerBattleUnit.FightData = this.fightData;
            this.DefenderBattleUnit.FightData = this.fightData;

            this.localActionState = PresentationChoreographyActionMeleeFightSequenceState.Pairing;
        }

        /// <summary>
        /// Pairing runs in a single update: DoSomeCavalryPairings switches the state to Running
        /// before it returns, so every later update only advances pawn actions.
        /// </summary>
        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();

            switch (this.localActionState)
            {
                case PresentationChoreographyActionMeleeFightSequenceState.Pairing:
                    DoSomeCavalryPairings();
                    break;

                case PresentationChoreographyActionMeleeFightSequenceState.Running:
                    UpdatePawnActions();
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Always forwards the timeout to the battle. The error is logged only when the fail-safe
        /// lifetime end is not enabled.
        /// </summary>
        protected override void OnTimedOut()
        {
            // Make sure the battle is aware of this time out.
            this.battle.OnTimeOut();

            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
            }
        }

        /// <summary>
        /// Ends the unit action as soon as every pawn action has ended.
        /// </summary>
        protected override void OnPawnActionsEnd()
        {
            base.OnPawnActionsEnd();

            this.OnUnitActionEnd();
        }

        /// <summary>
        /// Sets the End state so any further UpdateUnitAction call throws, and releases the
        /// accumulated fight sequence list.
        /// </summary>
        protected override void OnUnitActionEnd()
        {
            base.OnUnitActionEnd();

            this.localActionState = PresentationChoreographyActionMeleeFightSequenceState.End;

            if (this.pawnCavalryFightSequences != null)
            {
                this.pawnCavalryFightSequences.Clear();
                this.pawnCavalryFightSequences = null;
            }
        }
        #endregion UnitAction API

        #region Callbacks
        private static int SortElementByProgressOnCurve(ref CurvePawnInfos left, ref CurvePawnInfos right)
        {
            return left.ProgressOnCurve.CompareTo(right.ProgressOnCurve);
        }

        private static int SortElementByIncludedProgressOnCurve(ref CurvePawnInfos left, ref CurvePawnInfos right)
        {
            // bool.CompareTo orders false before true, so included entries sort ahead of excluded
            // ones. Ties within each group fall back to progress along the curve.
            if (left.Excluded != right.Excluded)
            {
                return left.Excluded.CompareTo(right.Excluded);
            }

            return left.ProgressOnCurve.CompareTo(right.ProgressOnCurve);
        }

        private static int SortElementByIncludedDistanceToCurve(ref CurvePawnInfos left, ref CurvePawnInfos right)
        {
            if (left.Excluded != right.Excluded)
            {
                return left.Excluded.CompareTo(right.Excluded);
            }

            return left.SquareDistanceToCurve.CompareTo(right.SquareDistanceToCurve);
        }

        private static int SortElementByDistanceToCurve(ref CurvePawnInfos left, ref CurvePawnInfos right)
        {
            return left.SquareDistanceToCurve.CompareTo(right.SquareDistanceToCurve);
        }

        private static int SortFightSequenceByProgressOnCurve(ref PawnCavalryFightSequence left, ref PawnCavalryFightSequence right)
        {
            return left.CurvePawnInfos.ProgressOnCurve.CompareTo(right.CurvePawnInfos.ProgressOnCurve);
        }
        #endregion Callbacks

        #region Default fallbacks
        /// <summary>
        /// Builds one segment per pair of consecutive points after flattening them with
        /// PawnHelper.Flatten, and sums the segment lengths into workingTotalPathLength. For points
        /// (0,0,0), (3,0,0), (3,0,4) it yields segments of length 3 and 4, a total of 7, and a
        /// second DeltaAngle of -90 from Vector3.SignedAngle about up. A single point gives no
        /// segments and a total of 0.
        /// </summary>
        private void ComputeSegmentInfos(List<Vector3> smoothPoints)
        {
            this.workingTotalPathLength = 0.0f;

            this.workingSegmentInfos = new MovementAnimationStateMachine.PathSegmentInfo[smoothPoints.Count - 1];
            for (int segmentIndex = 0; segmentIndex < this.workingSegmentInfos.Length; segmentIndex++)
            {
                var segmentInfo = new MovementAnimationStateMachine.PathSegmentInfo
                {
                    IsFirstSegment = segmentIndex == 0,
                    IsLastSegment = segmentIndex == this.workingSegmentInfos.Length - 1,
                    PointStart = PawnHelper.Flatten(smoothPoints[segmentIndex]),
                    PointEnd = PawnHelper.Flatten(smoothPoints[segmentIndex + 1]),
                };

                segmentInfo.Direction = segmentInfo.PointEnd - segmentInfo.PointStart;
                segmentInfo.Length = segmentInfo.Direction.magnitude;
                this.workingTotalPathLength += segmentInfo.Length;

                if (segmentIndex == 0)
                {
                    segmentInfo.DeltaAngle = 0.0f;
                }
                else
                {
                    // The first segment has no predecessor, so its DeltaAngle stays 0; every later
                    // one measures its turn against the segment stored just before it.
                    var previousSegmentInfo = this.workingSegmentInfos[segmentIndex - 1];
                    var previousDirection = previousSegmentInfo.Direction;
                    segmentInfo.DeltaAngle = Vector3.SignedAngle(previousDirection, segmentInfo.Direction, Vector3.up);
                }

                this.workingSegmentInfos[segmentIndex] = segmentInfo;
            }
        }

        /// <summary>
        /// Pairs each attacker pawn with the defender pawns found along its charge trajectory.
        /// </summary>
        private void DoSomeCavalryPairings()
        {
            // The list is rebuilt from scratch, one entry per attacker and living defender whose
            // projection was found.
            this.curvePawnInfosList.Clear();

            // Compute several helpful stuff to discriminate left vs right.
            var attackerTempDestination = this.fightData.AttackerBattleUnit.WorldPosition;
            var attackerPathStepCount = this.fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.StepCount;
            if (attackerPathStepCount > 1)
            {
                attackerTempDestination = new Cyrotor.Mercury.WorldPosition(this.fightData.AttackerBattleUnit.PresentationUnit.CurrentMovementPath.Steps[attackerPathStepCount - 1].TileIndex);
            }

            this.AttackerBattleUnit.PresentationUnit.CorrectDirectionOnPairing(attackerTempDestination, this.DefenderBattleUnit.WorldPosition);

            // We gather each enemy positionned on each side of the charge direction, sorted by approach.
            var attacksingPawns = new List<PresentationPawn>(this.attackerPawnsAlive);
            int attackerPawnsC = attacksingPawns.Count;
            for (int attackerIndex = 0; attackerIndex < attackerPawnsC; attackerIndex++)
            {
                var attackerPawn = attacksingPawns[attackerIndex];

                var attackerPawnPosition = attackerPawn.Transform.position;

                List<Vector3> chargeTrajectory = null;

                // The pre-built pair for this attacker index is marked pre-fight and given this
                // attacker. It is only used to compute a trajectory when the fight data has none
                // cached for the pawn.
                var desiredPair = this.pawnPairs[attackerIndex];
                desiredPair.IsPreFightPair = true;
                desiredPair.AttackerPawn = attackerPawn;

                // Remaining length of the pawn's current path. It is added to both sides of the
                // progress ratio below, so progress covers the current path plus the charge
                // trajectory.
                var distanceAttackerPath = attackerPawn.TotalPathLength;
                if (!this.fightData.AttackTrajectoryByAttacker.ContainsKey(attackerPawn))
                {
                    chargeTrajectory = PresentationChoreographyController.ComputeCavalryAttackTrajectory(desiredPair, ref fightData).AttackPath;
                }
                else
                {
                    chargeTrajectory = this.fightData.AttackTrajectoryByAttacker[attackerPawn];
                }

                // Fills workingSegmentInfos and workingTotalPathLength for this attacker's
                // trajectory. The defender loop below reads both.
                this.ComputeSegmentInfos(chargeTrajectory);

                int defendingPawnC = this.defenderPawnsAlive.Count;
                for (int defenderIndex = 0; defenderIndex < defendingPawnC; defenderIndex++)
                {
                    var defenderPawn = this.defenderPawnsAlive[defenderIndex];

                    var defenderPawnPosition = defenderPawn.Transform.position;
                    // UpdatePositionCyclicity is necessary because ships are very close
                    Presentation.PresentationWorldController.UnifyPositionCyclicity(attackerPawnPosition, ref defenderPawnPosition);

                    // Find closest point to defender pawn.
                    int closestIndex = -1;
                    // Linear scan for the nearest trajectory point by squared distance. The strict
                    // comparison keeps the earliest point on ties, and closestIndex stays -1 only
                    // for an empty trajectory.
                    var closestSquareDistance = float.MaxValue;
                    int chargeTrajectoryC = chargeTrajectory.Count;
                    for (int i = 0; i < chargeTrajectoryC; i++)
                    {
                        var squaredDistance = (chargeTrajectory[i] - defenderPawnPosition).sqrMagnitude;
                        if (closestSquareDistance > squaredDistance)
                        {
                            closestSquareDistance = squaredDistance;
                            closestIndex = i;
                        }
                    }

                    if (closestIndex != -1)
                    {
                        // Compute a projected position if needed.
                        var closestPathPoint = chargeTrajectory[closestIndex];
                        var offsetDefenderToClosestPathPoint = defenderPawnPosition - closestPathPoint;
                        // There is one fewer segment than points, so the final point is clamped
                        // onto the last segment; for that point "ahead" means beyond the end of
                        // the path.
                        int closestSegmentIndex = Mathf.Clamp(closestIndex, 0, this.workingSegmentInfos.Length - 1);
                        var segmentDir = this.workingSegmentInfos[closestSegmentIndex].Direction;

                        Vector3 projectedOffset = Vector3.zero;
                        Vector3 projectedPosition = Vector3.zero;
                        float projectedDistance = 0.0f;
                        // A defender ahead of the closest point is projected onto the outgoing
                        // segment, giving a positive distance. Otherwise it is projected onto the
                        // reversed previous segment, giving a negative distance that places the
                        // contact before the point. At the first point with the defender behind
                        // it, the projection values keep their zero defaults.
                        if (Vector3.Dot(segmentDir, offsetDefenderToClosestPathPoint) > 0.0f)
                        {
                            projectedOffset = Vector3.Project(offsetDefenderToClosestPathPoint, segmentDir);
                            projectedPosition = closestPathPoint + projectedOffset;
                            projectedDistance = projectedOffset.magnitude;
                        }
                        else if (closestIndex > 0)
                        {
                            var previousDir = -this.workingSegmentInfos[closestIndex - 1].Direction;

                            projectedOffset = Vector3.Project(offsetDefenderToClosestPathPoint, previousDir);
                            projectedPosition = closestPathPoint + projectedOffset;
                            projectedDistance = -projectedOffset.magnitude;
                        }

                        // Compute distance between path point and orthogonal projection of defender on the path.
                        // Used as a security measure in case defender does not go to intercept the curve,
                        // in which case the defender will be pushed a little.
                        int side = Vector3.Cross(segmentDir, offsetDefenderToClosestPathPoint).y > 0 ? 1 : -1;

                        // Distance along the charge path up to the projected position.
                        float distanceOnCurve = 0.0f;
                        // Arc length up to the closest point is the sum of the segments before it;
                        // the signed projected distance is then added. With segments of 3 and 4,
                        // closestIndex 2 and a projection of -1.5, the result is 5.5.
                        for (int segmentIndex = 0; segmentIndex < closestIndex; segmentIndex++)
                        {
                            distanceOnCurve += this.workingSegmentInfos[segmentIndex].Length;
                        }

                        distanceOnCurve += projectedDistance;

                        float distanceBetweenPathIntersect = 0f;
                        // Side 1 defenders are struck, so the contact distance is the weapon reach
                        // (the long-weapon value when the attacker's main sub-pawn has one) plus
                        // both half radii. Side -1 defenders are shoved, so it is the shove
                        // distance plus both half radii.
                        if (side > 0)
                        {
                            var pawnSweeping = attackerPawn;
                            distanceBetweenPathIntersect = (pawnSweeping.MainSubPawn.HasLongWeapon) ? PresentationChoreographyController.CavalryLongWeaponAttackDistance : PresentationChoreographyController.CavalryAttackDistance;
                            distanceBetweenPathIntersect += (pawnSweeping.HalfRadius + defenderPawn.HalfRadius);
                        }
                        else
                        {
                            distanceBetweenPathIntersect = PresentationChoreographyController.CavalryShoveDistance;
                            distanceBetweenPathIntersect += (attackerPawn.HalfRadius + defenderPawn.HalfRadius);
                        }

                        // If the contact distance d exceeds the defender's perpendicular distance
                        // p to its projection, contact is moved back along the path by sqrt(d² −
                        // p²), the point where the path is exactly d away. With d = 5 and p = 3,
                        // the offset is 4.
                        var squaredDistanceToCurveOrthogonalProj = (defenderPawnPosition - projectedPosition).sqrMagnitude;
                        var squaredDistanceToPathSweeping = (distanceBetweenPathIntersect * distanceBetweenPathIntersect);
                        float undershootOffset = squaredDistanceToPathSweeping > squaredDistanceToCurveOrthogonalProj ? Mathf.Sqrt(squaredDistanceToPathSweeping - squaredDistanceToCurveOrthogonalProj) : 0f;

                        distanceOnCurve -= undershootOffset;
                        // A contact pulled back past the start of the trajectory is clamped to
                        // float.Epsilon, so it stays at the very beginning rather than going
                        // negative.
                        if (distanceOnCurve < 0f)
                        {
                            distanceOnCurve = float.Epsilon;
                        }

                        // Normalized progress over the current path plus the trajectory. With 10
                        // units left on the current path, a contact at 6 and a trajectory of 20,
                        // it is (10 + 6) / (10 + 20) ≈ 0.53.
                        var progressOnCurve = (distanceAttackerPath + distanceOnCurve) / (distanceAttackerPath + workingTotalPathLength);

                        // The search stops at the first earlier entry for the same defender, and
                        // only that entry is compared. Whichever of the two lies farther from the
                        // curve, by squared perpendicular distance, is marked Excluded; on a tie
                        // the new entry is excluded.
                        int duplicatedIndex = -1;
                        int curvePawnInfosListCount = this.curvePawnInfosList.Count;
                        for (int i = 0; i < curvePawnInfosListCount; i++)
                        {
                            if (defenderPawn == this.curvePawnInfosList[i].Defender)
                            {
                                duplicatedIndex = i;
                                break;
                            }
                        }

                        var curvePawnInfos = new CurvePawnInfos(attackerPawn, defenderPawn, projectedPosition, squaredDistanceToCurveOrthogonalProj, progressOnCurve, side);
                        if (duplicatedIndex != -1)
                        {
                            if (squaredDistanceToCurveOrthogonalProj < this.curvePawnInfosList[duplicatedIndex].SquareDistanceToCurve)
                            {
                                var duplicatedInfo = this.curvePawnInfosList[duplicatedIndex];
                                duplicatedInfo.Excluded = true;
                                this.curvePawnInfosList[duplicatedIndex] = duplicatedInfo;
                            }
                            else
                            {
                                curvePawnInfos.Excluded = true;
                            }
                        }

                        this.curvePawnInfosList.Add(curvePawnInfos);
                    }
                }
            }

            // Sorting included entries first lets the rebuild below order attackers by their
            // earliest non-excluded contact along the curve.
            Cyrotor.AllocFreeSorter.Sort(this.curvePawnInfosList, CompareElementByIncludedProgressOnCurveDelegate);

            // Attackers are re-added in order of first appearance in the sorted list, so an
            // attacker whose entries are all excluded comes after every attacker with an included
            // entry.
            attacksingPawns.Clear();
            {
                int curvePawnInfosListCount = this.curvePawnInfosList.Count;
                for (int i = 0; i < curvePawnInfosListCount; i++)
                {
                    if (!attacksingPawns.Contains(this.curvePawnInfosList[i].Attacker))
                    {
                        attacksingPawns.Add(this.curvePawnInfosList[i].Attacker);
                    }
                }
            }

            // Sort pairs by increasing order of its progress of the action
            Cyrotor.AllocFreeSorter.Sort(this.curvePawnInfosList, CompareElementByProgressOnCurveDelegate);
            // Both maps are rebuilt for this pairing pass. Clearing killIndexListByAttackers is
            // also what lets the Add below succeed for each attacker key.
            this.killIndexListByAttackers.Clear();
            this.pawnDeathCheckList.Clear();

            // Build list of indices to pawn couples we are interested in
            for (int attackerIndex = 0; attackerIndex < attackerPawnsC; attackerIndex++)
            {
                var attackerPawn = attacksingPawns[attackerIndex];

                this.killIndexListByAttackers.Add(attackerPawn, new List<int>());

                int curvePawnInfosListCount = this.curvePawnInfosList.Count;
                for (int i = 0; i < curvePawnInfosListCount; i++)
                {
                    var checkAttackerPawn = this.curvePawnInfosList[i].Attacker;
                    var checkDefenderPawn = this.curvePawnInfosList[i].Defender;
                    // Candidates are this attacker's non-excluded contacts whose defender is still
                    // in defenderPawnsAlive. That list shrinks as earlier fights slate defenders
                    // to die, so one defender is not killed twice.
                    if (checkAttackerPawn == attackerPawn && this.defenderPawnsAlive.Contains(checkDefenderPawn) && !this.curvePawnInfosList[i].Excluded)
                    {
                        this.killIndexListByAttackers[attackerPawn].Add(i);
                    }
                }

                int killIndexListByAttackerC = this.killIndexListByAttackers[attackerPawn].Count;

                // No valid pairings, just push Excluded pairings to gather something useable
                if (killIndexListByAttackerC == 0)
                {
                    for (int i = 0; i < curvePawnInfosListCount; i++)
                    {
                        var checkAttackerPawn = this.curvePawnInfosList[i].Attacker;
                        var checkDefenderPawn = this.curvePawnInfosList[i].Defender;
                        if (checkAttackerPawn == attackerPawn && this.defenderPawnsAlive.Contains(checkDefenderPawn))
                        {
                            this.killIndexListByAttackers[attackerPawn].Add(i);
                        }
                    }

                    killIndexListByAttackerC = this.killIndexListByAttackers[attackerPawn].Count;
                }

                // Create a fight from each of them.
                for (int killIndexListByAttackerIndex = 0; killIndexListByAttackerIndex < killIndexListByAttackerC; killIndexListByAttackerIndex++)
                {
                    var checkIndex = this.killIndexListByAttackers[attackerPawn][killIndexListByAttackerIndex];
                    var checkAttackerPawn = this.curvePawnInfosList[checkIndex].Attacker;
                    var checkDefenderPawn = this.curvePawnInfosList[checkIndex].Defender;

                    // An attacker with at least one fight is taken out of the available list, so
                    // CreateFightSequences does not send it on a leftover movement.
                    this.attackerAvailablePawns.Remove(checkAttackerPawn);

                    bool turnDirectlyToKill = false;
                    bool turnAndTouch = false;
                    if (this.fightData.DefendersToKillRemaining > 0)
                    {
                        // Skip a turn if we have a special case where we still need to kill enemies, but we have only one coupole left among the list of defenders we can still kill and we still need to kill more than one attacker
                        if ((this.defenderPawnsAlive.Count != 1) || (this.fightData.AttackersToKillRemaining <= 1))
                        {
                            turnAndTouch = true;
                        }
                    }
                    // The attacker dies either in its last candidate fight or in any earlier fight
                    // in which the defender survives, as long as the attacker budget is not spent.
                    if (this.fightData.AttackersToKillRemaining > 0)
                    {
                        if (killIndexListByAttackerIndex == killIndexListByAttackerC - 1)
                        {
                            turnDirectlyToKill = true;
                        }
                        else if (!turnAndTouch)
                        {
                            turnDirectlyToKill = true;
                        }
                    }

                    // That's the first fight with this attacker, so all the charge actions must be present.
                    var currentPawnPair = new PawnPair(checkAttackerPawn, checkDefenderPawn, killIndexListByAttackerIndex == 0, !turnAndTouch);
                    var fightSequence = new PawnCavalryFightSequence(currentPawnPair, turnDirectlyToKill, turnAndTouch, this.isMoveAndAttack, defenderDoesNotRetaliate, this. fightData, null, false);
                    PresentationPawn fightByDefenderOutAttacker = null;
                    // A previous attacker slated to die against this defender becomes
                    // PawnDeathToWait, so this fight's actions wait for that death first.
                    bool hadFightWithTheDefender = this.fightByDefenders.TryGetValue(checkDefenderPawn, out fightByDefenderOutAttacker);

                    // The fatality flags mirror the two decisions: None when nobody dies,
                    // otherwise Attacker and/or Defender.
                    if (!turnDirectlyToKill && !turnAndTouch)
                    {
                        currentPawnPair.FatalitiesFlag = PawnPair.PawnPairFatalityFlag.None;
                    }
                    else
                    {
                        currentPawnPair.FatalitiesFlag |= turnDirectlyToKill ? PawnPair.PawnPairFatalityFlag.Attacker : PawnPair.PawnPairFatalityFlag.None;
                        currentPawnPair.FatalitiesFlag |= turnAndTouch ? PawnPair.PawnPairFatalityFlag.Defender : PawnPair.PawnPairFatalityFlag.None;
                    }

                    fightSequence.PawnDeathToWait = fightByDefenderOutAttacker;
                    fightSequence.CurvePawnInfos = this.curvePawnInfosList[checkIndex];

                    this.fights.Add(fightSequence);

                    if (fightSequence.MeleeFightSequence.AttackerDies)
                    {
                        this.pawnDeathCheckList.Add(fightSequence.MeleeFightSequence.Pair.AttackerPawn);
                    }

                    if (fightSequence.MeleeFightSequence.DefenderDies)
                    {
                        this.pawnDeathCheckList.Add(fightSequence.MeleeFightSequence.Pair.DefenderPawn);
                    }

                    // Spending the defender budget also removes the defender from
                    // defenderPawnsAlive, which the candidate checks for later attackers read.
                    if (turnAndTouch)
                    {
                        this.fightData.DefendersToKillRemaining--;
                        this.defenderPawnsAlive.Remove(checkDefenderPawn);
                    }

                    // A dying attacker spends the attacker budget and is recorded as the last
                    // attacker to die against this defender. The break ends its candidate list,
                    // since it fights nobody after its death.
                    if (turnDirectlyToKill)
                    {
                        this.fightData.AttackersToKillRemaining--;
                        this.attackerPawnsAlive.Remove(checkAttackerPawn);

                        if (hadFightWithTheDefender)
                        {
                            this.fightByDefenders[checkDefenderPawn] = checkAttackerPawn;
                        }
                        else
                        {
                            this.fightByDefenders.Add(checkDefenderPawn, checkAttackerPawn);
                        }
                        break;
                    }
                }
            }
            // Fights are turned into pawn action chains only after every attacker has been paired,
            // so the budgets and death records above are final.
            this.CreateFightSequences();

            localActionState = PresentationChoreographyActionMeleeFightSequenceState.Running;
        }

        /// <summary>
        /// First sends attackers left without a fight along their cached charge trajectory, then
        /// groups the pending fights per attacker and starts one action chain for each group.
        /// </summary>
        private void CreateFightSequences()
        {
            {
                // Create fake fight
                int attackerAvailablePawnsC = this.attackerAvailablePawns.Count;
                for (int attackerIndex = 0; attackerIndex < attackerAvailablePawnsC; attackerIndex++)
                {
                    var attackerPawn = this.attackerAvailablePawns[attackerIndex];

                    if (this.fightData.AttackTrajectoryByAttacker.ContainsKey(attackerPawn))
                    {
                        var chargeTrajectory = this.fightData.AttackTrajectoryByAttacker[attackerPawn];

                        // A pawn whose path can be modified gets the trajectory appended to its
                        // current path. Otherwise a new move along the points starts, with a speed
                        // derived from the trajectory and no deceleration. In both cases the
                        // completion callback stops the pawn.
                        if (attackerPawn.CanModifyPath())
                        {
                            attackerPawn.AppendPath(chargeTrajectory, null, int.MaxValue, this.OnCavalryLeftoverAttackerMovementCompleted);
                        }
                        else
                        {
                            float attackNormalizedSpeed = PresentationChoreographyController.ComputeSpeedPercentageFromPath(chargeTrajectory, 0.0f);

                            // Let the pawn finish its movement and then stop.
                            var pawnParam = new PresentationPawn.MoveAlongPoints(chargeTrajectory, attackNormalizedSpeed, AttackerBattleUnit.PresentationUnit.PresentationUnitDefinition.CoordinationValues.CoordinateAttackMovement, false, true, false)
                            {
                                ForbidDeceleration = true,
                            };

                            attackerPawn.DoMoveAlongPoints(ref pawnParam, this.OnCavalryLeftoverAttackerMovementCompleted);
                        }
                    }
                }
            }

            // The available list is emptied after the leftover moves are issued, and the death
            // check list is rebuilt from the fights below.
            this.attackerAvailablePawns.Clear();
            this.pawnDeathCheckList.Clear();

            var fightSequencesToAdd = new List<PawnCavalryFightSequence>(9);
            // Declared outside the attacker loop, so it records every defender already claimed by
            // any earlier fight, including fights of earlier attackers.
            var defendersFightInProgress = new List<PresentationPawn>(9);

            {
                // Create fights
                int attackerPawnsC = this.AttackerBattleUnit.PresentationUnit.Pawns.Count;
                // Each pass takes the attacker of the first remaining fight and moves all of that
                // attacker's fights out of the list, keeping their progress order. The pass count
                // equals the unit's pawn count, which covers every attacker that could own fights.
                for (int attackerIndex = 0; attackerIndex < attackerPawnsC; attackerIndex++)
                {
                    fightSequencesToAdd.Clear();

                    PresentationPawn attackerPawn = null;
                    for (int fightIndex = 0; fightIndex < this.fights.Count; fightIndex++)
                    {
                        var fightSequence = this.fights[fightIndex];
                        var pawnPair = fightSequence.MeleeFightSequence.Pair;
                        var newAttackerPawn = pawnPair.AttackerPawn;
                        if (attackerPawn == null)
                        {
                            attackerPawn = pawnPair.AttackerPawn;
                        }

                        if (newAttackerPawn != attackerPawn)
                        {
                            continue;
                        }

                        var defenderPawn = pawnPair.DefenderPawn;
                        if (defenderPawn != null)
                        {
                            // The first fight to reach a defender owns it. A later fight against
                            // the same defender, whether from this attacker or a later one, is
                            // flagged DefenderIsInAnotherFight, and its defender-side actions are
                            // reduced in AddPawnCavalryFightSequence.
                            if (defendersFightInProgress.Contains(defenderPawn))
                            {
                                fightSequence.DefenderIsInAnotherFight = true;
                            }
                            else
                            {
                                defendersFightInProgress.Add(defenderPawn);
                            }
                        }

                        List<Vector3> trajectory;
                        // When the fight data holds a trajectory for this attacker, it replaces
                        // the melee attacker path and the trajectory type is set to Straight.
                        if (this.fightData.AttackTrajectoryByAttacker.TryGetValue(newAttackerPawn, out trajectory))
                        {
                            fightSequence.MeleeFightSequence.AttackerPath = trajectory;
                            fightSequence.MeleeFightSequence.TrajectoryType = ChoreographyAttackTrajectory.Straight;
                        }

                        if (fightSequence.MeleeFightSequence.AttackerDies)
                        {
                            this.pawnDeathCheckList.Add(fightSequence.MeleeFightSequence.Pair.AttackerPawn);
                        }

                        if (fightSequence.MeleeFightSequence.DefenderDies)
                        {
                            this.pawnDeathCheckList.Add(fightSequence.MeleeFightSequence.Pair.DefenderPawn);
                        }

                        // Stores the local fightSequence, with the flags and path set above, back
                        // into the list before it is moved out.
                        this.fights[fightIndex] = fightSequence; // Fix for stashed reference.

                        fightSequencesToAdd.Add(this.fights[fightIndex]);
                        // Removing at fightIndex shifts the next fight down into that slot, so the
                        // index steps back to avoid skipping it.
                        this.fights.RemoveAt(fightIndex);
                        fightIndex--;
                    }

                    if (fightSequencesToAdd.Count > 0)
                    {
                        AddPawnCavalryFightSequence(fightSequencesToAdd.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Turns one attacker's fights, ordered by progress, into a single chain of attacker and
        /// defender pawn actions. They share one sequence id and are started together at the end.
        /// </summary>
        private void AddPawnCavalryFightSequence(PawnCavalryFightSequence[] pawnCavalryFightSequences)
        {
            this.pawnCavalryFightSequences.AddRange(pawnCavalryFightSequences);

            // Add all the pawn actions needed to execute the fight.
            int fightCount = pawnCavalryFightSequences == null ? 0 : pawnCavalryFightSequences.Length;

            bool firstFight = false;
            bool lastFight = false;
            // Every fight in the batch belongs to the same attacker, so the first pair supplies
            // the attacker pawn used throughout. Range is judged once, as a
            // WorldPosition.GetDistance above 2 between the two units.
            var pawnPair = pawnCavalryFightSequences[0].MeleeFightSequence.Pair;
            PresentationPawn firstAttackerPawn = pawnPair.AttackerPawn;
            bool outOfAttackRange = pawnPair.AttackerPawn.PresentationUnit.WorldPosition.GetDistance(pawnPair.DefenderPawn.PresentationUnit.WorldPosition) > 2;

            // The batch was just appended, so the index of its first element is a sequence id
            // unique to this batch within the list.
            var sequenceId = this.pawnCavalryFightSequences.IndexOf(pawnCavalryFightSequences[0]);
            for (int fightIndex = 0; fightIndex < fightCount; fightIndex++)
            {
                firstFight = fightIndex == 0;
                lastFight = fightIndex == fightCount - 1;

                var pawnCavalryFightSequence = pawnCavalryFightSequences[fightIndex];

                var defenderPawn = pawnCavalryFightSequence.MeleeFightSequence.Pair.DefenderPawn;
                bool attackerDies = pawnCavalryFightSequence.MeleeFightSequence.AttackerDies;
                bool defenderDies = pawnCavalryFightSequence.MeleeFightSequence.DefenderDies;
                bool attackerAlreadyCharging = firstAttackerPawn.IsCharging;
                bool mustAppendBeginningOfAttackerPath = pawnCavalryFightSequence.MeleeFightSequence.CanAppendAttackPath();
                bool resetAttackerMovementDuration = PresentationChoreographyController.CanStartNewAttackerCharge(firstAttackerPawn, defenderPawn, attackerDies, false);
                bool defenderIsStillInFight = !pawnCavalryFightSequence.DefenderIsInAnotherFight;

                // Rochambo...
                var defenderDoesNotRetaliateThisPair = firstFight && attackerDies && !defenderDies && defenderPawn.IsRangedPawn && !this.defenderDoesNotRetaliate;

                // Prepares the melee data before any action takes a reference to it.
                PresentationChoreographyController.InitPlayPawnFightSequence(ref pawnCavalryFightSequence.MeleeFightSequence);

                // Attacker
                var attackerMovementTypeToken = UnitMovementType.Charge;
                var attackerDefaultMovementTypeToken = UnitMovementType.Normal;
                // Only the first fight sets up the approach. That means optionally appending the
                // trajectory toward the defender without its first point, syncing the pair, moving
                // into the attack unless the path was appended, and waiting for the remaining
                // movement tile with banking off.
                if (firstFight)
                {
                    if (mustAppendBeginningOfAttackerPath)
                    {
                        pawnCavalryFightSequence.MeleeFightSequence.AttackerPath.RemoveAt(0);

                        firstAttackerPawn.AppendPath(pawnCavalryFightSequence.MeleeFightSequence.AttackerPath, defenderPawn.Transform);
                    }

                    // An attacker that must wait for another pawn's death starts in Charge
                    // movement; otherwise it starts in Normal.
                    var temporaryMvtType = pawnCavalryFightSequence.PawnDeathToWait != null ? attackerMovementTypeToken : attackerDefaultMovementTypeToken;
                    this.CreatePawnAction<PawnActionSetMovementType>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetMovementTypeParameters(temporaryMvtType, PresentationChoreographyController.MovementTypeChangeDuration));

                    this.CreatePawnAction<PawnActionWaitPairReady>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId).SetPawnActionParameters(new PawnActionWaitPairReadyParameters(ref pawnCavalryFightSequence.MeleeFightSequence, true, true, false, defenderIsStillInFight));

                    if (!mustAppendBeginningOfAttackerPath)
                    {
                        this.CreatePawnAction<PawnActionMoveAttack>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionMoveAttackParameters(ref pawnCavalryFightSequence.MeleeFightSequence, attackerAlreadyCharging, resetAttackerMovementDuration));
                    }

                    // The defender raises a front protection only if it is not claimed by another
                    // fight and survives this one. The protection is shown in place only when the
                    // units are within attack range.
                    if (defenderIsStillInFight && !attackerDies)
                    {
                        this.CreatePawnAction<PawnActionSetProtectionAnimation>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionSetProtectionAnimationParameters(ProtectAnimationType.Front, AnimationMetaState.None, !outOfAttackRange));
                    }
                    this.CreatePawnAction<PawnActionWaitRemainingMovementTile>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId);
                    this.CreatePawnAction<PawnActionSetAnimationBanking>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetAnimationBankingParameters(false));
                    this.CreatePawnAction<PawnActionWaitPairReady>(firstAttackerPawn, ActionScope.Defender, true, sequenceId).SetPawnActionParameters(new PawnActionWaitPairReadyParameters(ref pawnCavalryFightSequence.MeleeFightSequence, true, true, false, defenderIsStillInFight));
                }
                else
                {
                    // Later fights in the batch only resynchronize the pair, with the first-fight
                    // flag off, since the attacker is already moving.
                    this.CreatePawnAction<PawnActionWaitPairReady>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId).SetPawnActionParameters(new PawnActionWaitPairReadyParameters(ref pawnCavalryFightSequence.MeleeFightSequence, false, true, false, defenderIsStillInFight));
                    this.CreatePawnAction<PawnActionWaitPairReady>(firstAttackerPawn, ActionScope.Defender, true, sequenceId).SetPawnActionParameters(new PawnActionWaitPairReadyParameters(ref pawnCavalryFightSequence.MeleeFightSequence, false, true, false, defenderIsStillInFight));
                }

                // The wait uses the scope matching the awaited pawn's role. Movement is then set
                // back to Normal after the Charge set for a waiting attacker in the first fight.
                if (pawnCavalryFightSequence.PawnDeathToWait != null)
                {
                    var waitActionScope = pawnCavalryFightSequence.PawnDeathToWait.ChoreographyRole == ChoreographyRoleType.Attacker ? ActionScope.Attacker : ActionScope.Defender;
                    this.CreatePawnAction<PawnActionWaitDeath>(pawnCavalryFightSequence.PawnDeathToWait, waitActionScope, true, sequenceId);

                    this.CreatePawnAction<PawnActionSetMovementType>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetMovementTypeParameters(attackerDefaultMovementTypeToken, PresentationChoreographyController.MovementTypeChangeDuration));
                }

                var isRangedAttack = defenderDoesNotRetaliateThisPair;
                if (!isRangedAttack)
                {
                    if (defenderIsStillInFight)
                    {
                        this.CreatePawnAction<PawnActionStopAttack>(defenderPawn, ActionScope.Defender, false, sequenceId);

                        if (!defenderDoesNotRetaliate)
                        {
                            var lookAtAction = this.CreatePawnAction<PawnActionLookAt>(defenderPawn, ActionScope.Defender, false, sequenceId);
                            var rotationAnimationPolicy = (outOfAttackRange ? RotationAnimationPolicy.NoAnimation : RotationAnimationPolicy.WaitForOneCycle);
                            lookAtAction.SetPawnActionParameters(new PawnActionLookAtParameters(firstAttackerPawn, false, false, false, PawnRotationType.LookAtPawn, 1.0f, rotationAnimationPolicy));
                        }
                    }

                    // The attacker waits until its move progress reaches this fight's contact
                    // progress. When only the attacker dies, the wait is shortened by
                    // CavalryDefenderKillingDistance over the remaining path: progress 0.6,
                    // killing distance 2 and 20 remaining give 0.5.
                    float normalizedDistanceBehindCurve = pawnCavalryFightSequence.CurvePawnInfos.ProgressOnCurve;

                    if (attackerDies && !defenderDies)
                    {
                        var remainingDistAtacker = firstAttackerPawn.TotalPathLength;
                        // An attacker with no remaining path has its length measured from the
                        // melee attacker path instead. This overwrites the working segment data,
                        // which pairing no longer needs.
                        if (remainingDistAtacker == 0.0f)
                        {
                            this.ComputeSegmentInfos(pawnCavalryFightSequence.MeleeFightSequence.AttackerPath);
                            remainingDistAtacker = workingTotalPathLength;
                        }
                        var pathOffset = (remainingDistAtacker > 0.0f) ? PresentationChoreographyController.CavalryDefenderKillingDistance / remainingDistAtacker : 0.0f;

                        normalizedDistanceBehindCurve -= pathOffset;
                    }

                    this.CreatePawnAction<PawnActionWaitMoveProgress>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId).SetPawnActionParameters(new PawnActionWaitMoveProgressParameters(normalizedDistanceBehindCurve));

                    var isNewFormCompatible = firstAttackerPawn.PresentationUnit.PresentationUnitDefinition.ChoreographyOverride == PresentationUnitChoreographyType.Default;
                    // For units whose choreography override is not Default, the first fight
                    // switches the attacker into Charge movement after the progress wait.
                    if (firstFight && !isNewFormCompatible)
                    {
                        this.CreatePawnAction<PawnActionSetMovementType>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetMovementTypeParameters(attackerMovementTypeToken, PresentationChoreographyController.MovementTypeChangeDuration));
                    }

                    this.CreatePawnAction<PawnActionStopRotation>(defenderPawn, ActionScope.Defender, false, sequenceId);
                }

                // Defender dies, attacker survives. On side 1 the attacker plays a counted cavalry
                // charge and the chain waits for the defender's death. On side -1 the defender is
                // killed directly, with archetype 0 or 2 chosen by its random sign.
                if (defenderDies && !attackerDies)
                {
                    var sideSign = pawnCavalryFightSequence.CurvePawnInfos.Side;
                    if (sideSign > 0)
                    {
                        var action = this.CreatePawnAction<PawnActionTriggerCavalryCharge>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId);
                        action.SetPawnActionParameters(new PawnActionTriggerCavalryChargeParameters(defenderPawn, attackerDies, defenderDies, defenderIsStillInFight, -1, true));
                        this.RegisterTriggerCavalryChargeAction(action);

                        this.CreatePawnAction<PawnActionWaitDeath>(defenderPawn, ActionScope.Defender, true, sequenceId);
                    }
                    else
                    {
                        // Avoid symetry for choreo on unit charge
                        int killDeadArchetypeID = defenderPawn.Random.NextSign() > 0 ? 0 : 2;

                        this.CreatePawnAction<PawnActionKillPawn>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionKillPawnParameters(firstAttackerPawn, true, false, killDeadArchetypeID));
                    }
                }
                else if (isRangedAttack)
                {
                    this.CreatePawnAction<PawnActionSetProtectionAnimation>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionSetProtectionAnimationParameters(ProtectAnimationType.None, AnimationMetaState.None, false));
                    var rangedAttack = this.CreatePawnAction<PawnActionRangedStartAttack>(defenderPawn, ActionScope.Defender, false, sequenceId);
                    rangedAttack.SetPawnActionParameters(new PawnActionRangedStartAttackParameters(defenderPawn, firstAttackerPawn, false, true, true));
                    this.CreatePawnAction<PawnActionWaitProjectile>(defenderPawn, ActionScope.Both, true, sequenceId).SetPawnActionParameters(new PawnActionWaitProjectileParameters(true, rangedAttack));
                    this.CreatePawnAction<PawnActionKillPawn>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionKillPawnParameters(defenderPawn, true, false));
                    this.CreatePawnAction<PawnActionWaitDeath>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId);
                }
                else if (!defenderDies && attackerDies)
                {
                    // Attacker dies, defender survives: a counted cavalry charge plays on the
                    // attacker, and the chain waits for the attacker's death.
                    var action = this.CreatePawnAction<PawnActionTriggerCavalryCharge>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId);
                    action.SetPawnActionParameters(new PawnActionTriggerCavalryChargeParameters(defenderPawn, attackerDies, defenderDies, defenderIsStillInFight, -1, true));
                    this.RegisterTriggerCavalryChargeAction(action);

                    this.CreatePawnAction<PawnActionWaitDeath>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId);
                }
                else if (!defenderDies && !attackerDies)
                {
                    // Nobody dies: the defender is shoved unless it avoids static facing rotation.
                    // A side 1 contact adds a counted charge on the attacker; a side -1 contact
                    // plays a hit on the defender only if it is not in another fight.
                    if (!defenderPawn.AvoidUnitFacingStaticRotation)
                    {
                        this.CreatePawnAction<PawnActionShovePawn>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionShovePawnParameters(firstAttackerPawn, PresentationChoreographyController.CavalryShovePower, PresentationChoreographyController.CavalryShoveDuration));
                    }

                    // Trigger cavalry charge only from one side.
                    var sideSign = pawnCavalryFightSequence.CurvePawnInfos.Side;
                    bool chargeSide = sideSign > 0;
                    if (chargeSide)
                    {
                        var action = this.CreatePawnAction<PawnActionTriggerCavalryCharge>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId);
                        action.SetPawnActionParameters(new PawnActionTriggerCavalryChargeParameters(defenderPawn, attackerDies, defenderDies, defenderIsStillInFight, -1, true));
                        this.RegisterTriggerCavalryChargeAction(action);
                    }
                    else if (defenderIsStillInFight)
                    {
                        this.CreatePawnAction<PawnActionTriggerHit>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionTriggerHitParameters(true, true, firstAttackerPawn, false, chargeSide));
                    }
                }
                else
                {
                    // Both die. Side 1 plays a counted charge and waits for both deaths; side -1
                    // kills both pawns directly, the defender with a random archetype of 0 or 2.
                    var sideSign = pawnCavalryFightSequence.CurvePawnInfos.Side;
                    if (sideSign > 0)
                    {
                        var action = this.CreatePawnAction<PawnActionTriggerCavalryCharge>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId);
                        action.SetPawnActionParameters(new PawnActionTriggerCavalryChargeParameters(defenderPawn, attackerDies, defenderDies, defenderIsStillInFight, -1, true));
                        this.RegisterTriggerCavalryChargeAction(action);
                        this.CreatePawnAction<PawnActionWaitDeath>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId);
                        this.CreatePawnAction<PawnActionWaitDeath>(defenderPawn, ActionScope.Defender, true, sequenceId);
                    }
                    else
                    {
                        // Avoid symetry for choreo on unit charge
                        int killDeadArchetypeID = defenderPawn.Random.NextSign() > 0 ? 0 : 2;

                        this.CreatePawnAction<PawnActionKillPawn>(defenderPawn, ActionScope.Defender, false, sequenceId).SetPawnActionParameters(new PawnActionKillPawnParameters(firstAttackerPawn, true, false, killDeadArchetypeID));
                        this.CreatePawnAction<PawnActionKillPawn>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionKillPawnParameters(defenderPawn, true, false));
                    }
                }

                // Every fight ends with a post-fight action on its defender.
                this.CreatePawnAction<PawnActionMeleePostFight>(defenderPawn, ActionScope.Defender, true, sequenceId).SetPawnActionParameters(new PawnActionMeleePostFightParameters(ref pawnCavalryFightSequence.MeleeFightSequence, true));

                // Only a surviving attacker in the batch's last fight gets the ending. It switches
                // to Normal movement until CavalrySlowdownOnPathPercent, goes back to Charge,
                // waits for the move to end and then stops.
                if (!attackerDies)
                {
                    // Slow down for the last one to tell player it is over.
                    if (lastFight)
                    {
                        this.CreatePawnAction<PawnActionSetAnimationBanking>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetAnimationBankingParameters(true));
                        this.CreatePawnAction<PawnActionSetMovementType>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetMovementTypeParameters(attackerDefaultMovementTypeToken, PresentationChoreographyController.MovementTypeChangeDuration, false));

                        this.CreatePawnAction<PawnActionWaitMoveProgress>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId).SetPawnActionParameters(new PawnActionWaitMoveProgressParameters(PresentationChoreographyController.CavalrySlowdownOnPathPercent));
                        this.CreatePawnAction<PawnActionSetMovementType>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId).SetPawnActionParameters(new PawnActionSetMovementTypeParameters(attackerMovementTypeToken, PresentationChoreographyController.MovementTypeChangeDuration));
                        this.CreatePawnAction<PawnActionWaitMoveEnd>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId);

                        // On last pawn pair do not stop previous path when path is done be sure to reach the intended destination.
                        this.CreatePawnAction<PawnActionStopMovement>(firstAttackerPawn, ActionScope.Attacker, false, sequenceId);
                    }
                }
            }

            // The attacker's post-fight action uses the last fight's melee data, since that fight
            // ends its chain.
            var lastPawnCavalryFightSequence = pawnCavalryFightSequences[fightCount - 1];
            this.CreatePawnAction<PawnActionMeleePostFight>(firstAttackerPawn, ActionScope.Attacker, true, sequenceId).SetPawnActionParameters(new PawnActionMeleePostFightParameters(ref lastPawnCavalryFightSequence.MeleeFightSequence, true));

            // Start.
            this.StartPawnActions(sequenceId);
        }
        #endregion Default fallbacks

        #region Callbacks
        /// <summary>
        /// Callback for leftover attackers sent without a fight; the pawn is stopped only while it
        /// still holds the Attacker role.
        /// </summary>
        private void OnCavalryLeftoverAttackerMovementCompleted(PresentationPawn fakeAttacker)
        {
            if (fakeAttacker.ChoreographyRole == ChoreographyRoleType.Attacker)
            {
                fakeAttacker.StopMovement();
            }
        }

        /// <summary>
        /// Every cavalry charge action raises the pending count and decrements it through the
        /// completion handler.
        /// </summary>
        private void RegisterTriggerCavalryChargeAction(PawnActionTriggerCavalryCharge action)
        {
            this.uncompletedTriggerCavalryChargeCount++;
            action.UponCompletion += OnPawnActionTriggerCavalryChargeCompleted;
        }

        /// <summary>
        /// When the pending count drops to zero or below, the controller is told that the fight
        /// data has reached its synchronization point.
        /// </summary>
        private void OnPawnActionTriggerCavalryChargeCompleted()
        {
            this.uncompletedTriggerCavalryChargeCount--;
            if (this.uncompletedTriggerCavalryChargeCount <= 0)
            {
                // Cleanup/compute combat result when all the pawns have completed their animation, in order to be ready for being attacked again.
                PresentationChoreographyController.OnUISynchronizationPointReached(this.fightData);
            }
        }
        #endregion Callbacks
    }
}
