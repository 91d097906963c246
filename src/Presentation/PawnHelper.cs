/*
 * Static helpers for presentation pawns. They map movement to animation speed values, find nearest
 * pawns and order pawns by distance, convert RLUDS flags, give debug colours, flatten vectors onto
 * the ground plane and aim projectiles at moving pawns. Every distance comparison first passes
 * positions through UnifyPositionCyclicity against a reference position. The interception routine
 * walks the pawn movement state machine's path segments and also adjusts the caller's projectile
 * speed.
 */
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain;
using Cyrotor.UI.Text;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public static class PawnHelper
    {
        /// <summary>
        /// Counts path steps as cells minus one, over four: a 3-cell path gives 2/4 = 0.5, five or
        /// more cells give 1, and a single cell gives 0. An empty list gives a negative value that
        /// clamps to 0.
        /// </summary>
        public static float GetAnimationMovementSpeed(List<OffsetCoords> path)
        {
            int maxSteps = 4;
            return Mathf.Clamp01(((float)path.Count - 1) / ((float)maxSteps));
        }

        /// <summary>
        /// Fixed quarter steps per movement type, with 0 for any other type.
        /// </summary>
        public static float GetAnimationMovementSpeed(UnitMovementType type)
        {
            switch (type)
            {
                case UnitMovementType.Walk: return 0.25f;
                case UnitMovementType.March: return 0.50f;
                case UnitMovementType.Run: return 0.75f;
                case UnitMovementType.Sprint: return 1f;
                default: return 0f;
            }
        }

        /// <summary>
        /// Clamps the percentage to the Walk–Run band of 0.25–0.75, so the Sprint value of 1 is
        /// never reached. For example, 0.9 gives 0.75 and 0.1 gives 0.25.
        /// </summary>
        public static float GetAnimationMovementSpeed(float runSpeedPercentage)
        {
            float walkMin = GetAnimationMovementSpeed(UnitMovementType.Walk);
            float runMax = GetAnimationMovementSpeed(UnitMovementType.Run);
            return Mathf.Min(runMax, Mathf.Max(walkMin, runSpeedPercentage));
        }

        /// <summary>
        /// Dead pawns are included. If the list contains the reference pawn, it wins at distance
        /// zero. An empty list returns null.
        /// </summary>
        public static PresentationPawn GetNearestPawn(PresentationPawn referencePawn, List<PresentationPawn> pawns)
        {
            float minSquareDistance = float.MaxValue;
            PresentationPawn nearestPawn = null;
            Vector3 referencePosition = referencePawn.Transform.position;
            
            for (int i = 0, length = pawns.Count; i < length; ++i)
            {
                var pawn = pawns[i];
                Vector3 position = pawn.Transform.position;
                // Each candidate's position is adjusted relative to the reference before
                // measuring, so the comparison uses the adjusted position rather than the raw
                // transform.
                Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref position);
                
                var squareDistance = (referencePosition - position).sqrMagnitude;
                if (squareDistance < minSquareDistance)
                {
                    minSquareDistance = squareDistance;
                    nearestPawn = pawn;
                }
            }

            return nearestPawn;
        }

        /// <summary>
        /// Skips dead pawns. A row of −1 accepts any formation row. The null check lets the first
        /// qualifying pawn win despite the zero starting minimum. It returns null when no pawn
        /// qualifies.
        /// </summary>
        public static PresentationPawn GetNearestPawnTo(Vector3 referencePosition, List<PresentationPawn> pawns, int row = -1)
        {
            float minSquareDistance = 0f;
            PresentationPawn nearestPawn = null;
            for (int i = 0; i < pawns.Count; i++)
            {
                var pawn = pawns[i];
                if (!pawn.IsDead && (pawn.FormationRow == row || row == -1))
                {
                    Vector3 position = pawn.Transform.position;
                    Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref position);
                    
                    var squareDistance = (referencePosition - position).sqrMagnitude;
                    if (nearestPawn == null || squareDistance < minSquareDistance)
                    {
                        nearestPawn = pawn;
                        minSquareDistance = squareDistance;
                    }
                }
            }

            return nearestPawn;
        }

        /// <summary>
        /// Sorts in place by swapping neighbours and stepping back. After a swap at i &gt; 0, i −=
        /// 2 plus the loop's ++ re-checks the previous pair, so a close pawn keeps moving forward.
        /// For example, with distances [3, 5, 1], the 1 first swaps with 5 and then with 3. A dead
        /// pawn is never moved ahead of its left neighbour. The worst case is quadratic.
        /// </summary>
        public static void OrderPawnsByDistanceTo(Vector3 referencePosition, ref List<PresentationPawn> pawns)
        {
            int length = pawns.Count;

            for (int i = 0; i < length - 1; i++)
            {
                PresentationPawn pawnA = pawns[i];
                PresentationPawn pawnB = pawns[i + 1];
                Vector3 positionA = pawnA.Transform.position;
                Vector3 positionB = pawnB.Transform.position;

                Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref positionA);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref positionB);

                if (!pawnB.IsDead)
                {
                    if ((positionB - referencePosition).sqrMagnitude < (positionA - referencePosition).sqrMagnitude)
                    {
                        pawns[i] = pawnB;
                        pawns[i + 1] = pawnA;

                        if (i > 0)
                            i -= 2;
                    }
                }
            }
        }

        /// <summary>
        /// A cached delegate, so each Sort call does not allocate a new one from the method group.
        /// </summary>
        public readonly static AllocFreeSorter.CompareRef<PawnWithDistance> ComparePawnsWithDistanceDelegate = ComparePawnsWithDistance;
        /// <summary>
        /// Pawn positions are flattened but the reference is not, so the caller passes a
        /// ground-level reference for pure horizontal distance. Dead pawns are kept. Pawns within
        /// maxDistance inclusive are kept, sorted nearest first and trimmed to maxPawns: for
        /// example, 5 in range with maxPawns 3 drops the two farthest.
        /// </summary>
        public static void ComputeAndOrderPawnsInRange(Vector3 referencePosition, List<PresentationPawn> pawns, ref List<PawnWithDistance> workingList, float maxDistance, int maxPawns)
        {
            workingList.Clear();

            int length = pawns.Count;
            for (int i = 0; i < length; i++)
            {
                PresentationPawn pawn = pawns[i];
                Vector3 position = Flatten(pawn.Transform.position);
                Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref position);
                float distance = Vector3.Distance(referencePosition, position);
                if (distance <= maxDistance)
                {
                    workingList.Add(new PawnWithDistance(pawn, distance));
                }
            }

            length = workingList.Count;
            AllocFreeSorter.Sort(workingList, ComparePawnsWithDistanceDelegate);

            if (maxPawns < length)
            {
                workingList.RemoveRange(maxPawns, length - maxPawns);
            }
        }

        /// <summary>
        /// Returns −1 for an empty list. Otherwise the first position wins ties.
        /// </summary>
        public static int GetNearestPositionIndexTo(Vector3 referencePosition, List<Vector3> positions)
        {
            float minSquareDistance = 0f;
            int nearestPositionIndex = -1;
            for (int i = 0, length = positions.Count; i < length; ++i)
            {
                Vector3 position = positions[i];
                Presentation.PresentationWorldController.UnifyPositionCyclicity(referencePosition, ref position);
                
                var squareDistance = (position - referencePosition).sqrMagnitude;
                if (nearestPositionIndex == -1 || squareDistance < minSquareDistance)
                {
                    nearestPositionIndex = i;
                    minSquareDistance = squareDistance;
                }
            }

            return nearestPositionIndex;
        }

        /// <summary>
        /// Sorts in ascending order of distance, nearest first.
        /// </summary>
        public static int ComparePawnsWithDistance(ref PawnWithDistance left, ref PawnWithDistance right)
        {
            return left.Distance.CompareTo(right.Distance);
        }

        /// <summary>
        /// Removes only the first entry for the pawn and stops.
        /// </summary>
        public static void RemoveFromPawnsWithDistance(PresentationPawn pawn, ref List<PawnWithDistance> pawnWithDistances)
        {
            int count = pawnWithDistances.Count;
            for (int i = 0; i < count; ++i)
            {
                if (pawnWithDistances[i].Pawn == pawn)
                {
                    pawnWithDistances.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Turns a choice index into a single-bit flag: 0 gives 1 and 2 gives 4.
        /// </summary>
        public static RLUDSFlag IntToRLUDSFlag(int choice)
        {
            return (RLUDSFlag)(1 << choice);
        }

        /// <summary>
        /// Inverse of IntToRLUDSFlag through log base 2, so 4 gives 2. It expects exactly one bit
        /// set, because the cast truncates any fraction.
        /// </summary>
        public static int RLUDSFlagToInt(RLUDSFlag rluds)
        {
            return (int)(Mathf.Log((float)rluds) / Mathf.Log(2f));
        }

        /// <summary>
        /// Gives 13 distinct debug colours for indices 0–12 and white for anything else.
        /// </summary>
        public static Color GetIndexColor(int index)
        {
            switch (index)
            {
                case 0:
                    return Color.red;
                case 1:
                    return Color.green;
                case 2:
                    return Color.blue;
                case 3:
                    return Color.magenta;
                case 4:
                    return Color.yellow;
                case 5:
                    return Color.cyan;
                case 6:
                    return new Color(1f, 0.5f, 0f);
                case 7:
                    return new Color(0f, 1f, 0.5f);
                case 8:
                    return new Color(0.5f, 0f, 1f);
                case 9:
                    return new Color(1f, 0f, 0.5f);
                case 10:
                    return new Color(0.5f, 1f, 0f);
                case 11:
                    return new Color(0f, 0.5f, 1f);
                case 12:
                    return Color.grey;
            }
            return Color.white;
        }

        public static Color GetIndexColor(PresentationPawn pawn)
        {
            // Uses the pawn's index within its unit. A pawn missing from the list gives −1, which
            // yields white.
            return GetIndexColor(pawn.PresentationUnit.Pawns.IndexOf(pawn));
        }

        /// <summary>
        /// Drops the height so positions compare on the ground plane.
        /// </summary>
        public static Vector3 Flatten(Vector3 vector)
        {
            return new Vector3(vector.x, 0f, vector.z);
        }

        public static void Flatten(ref Vector3 vector)
        {
            vector = new Vector3(vector.x, 0f, vector.z);
        }

        /// <summary>
        /// World x and z become the Vector2's x and y.
        /// </summary>
        public static Vector2 FlattenToVector2(Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }

        public const float PawnRotationDuration = 0.5f;

        /// <summary>
        /// Walks the pawn's remaining path segments from the current one, adding up the distance
        /// left. For each segment end it offsets the hit point by the same amount and compares the
        /// pawn's travel time to that point with the projectile's flight time. It keeps the closest
        /// match and stops early once the gap is under epsilon. Finally it rescales projectileSpeed
        /// so the flight takes as long as the pawn's travel.
        /// </summary>
        public static Vector3 ComputeProjectileInterceptionPoint(PresentationPawn pawn, Vector3 globalHitPoint, Vector3 projectileStartPosition, ref float projectileSpeed, out float flightDuration, float epsilon = 0.1f)
        {
            //The target position will be the pawn's position by default
            Vector3 bestInterceptPoint = Flatten(pawn.Transform.position);
            MovementAnimationStateMachine.PathSegmentInfo[] segmentInfos = pawn.MovementFSM.SegmentInfos;

            flightDuration = 0;
            // With no path, a non-positive speed or no unit definition, it returns the pawn's flat
            // position with flightDuration 0 and the speed unchanged.
            if(segmentInfos == null || segmentInfos.Length == 0 || projectileSpeed <= 0 || pawn.PresentationUnit?.UnitDefinition == null)
            {
                return bestInterceptPoint;
            }
            
            //Ensure the origin position has no vertical position, because both hit and moveto positions have that
            projectileStartPosition.y = 0;

            //If the hit position is too close, snap directly to the target hit position (projectiles can overshoot cause of this snap)
            Vector3 globalHitPointFlatten = Flatten(globalHitPoint);
            // When the projectile would arrive within epsilon seconds, it returns the unflattened
            // hit point with height kept, flightDuration 0 and the speed unchanged.
            if (Vector3.Distance(projectileStartPosition, globalHitPointFlatten) / projectileSpeed < epsilon)
            {
                return globalHitPoint;
            }

            UnitDefinition unitDef = pawn.PresentationUnit.UnitDefinition;
            // The pawn's speed is the base speed times the multiplier for its current movement
            // type.
            float movSpeed = unitDef.BaseMovementSpeed * unitDef.MovementSpeedMultiplierPerType[(int)pawn.MovementFSM.MovementType];
            // The offset keeps the same hit spot relative to the pawn when the target is moved to
            // a future segment end.
            Vector3 hitOffsetFromPawn = globalHitPointFlatten - bestInterceptPoint;

            Vector3 leastInterceptionPoint = bestInterceptPoint; //Best interception point that will be calculated in the loop (worst varying distance between timeToMoveToGetToPoint and interceptionTime)
            float leastProjectileSpeedMul = 1; //Check comment at return line. The projectile speed is changed to ensure that the flight duration on the distance remaining is the same as the movement
            float leastDeltaTimes = float.MaxValue;

            float timeToMoveToGetToPoint = 0;
            for (int i = pawn.MovementFSM.CurrentSegmentIndex, icount = segmentInfos.Length; i < icount; ++i)
            {
                MovementAnimationStateMachine.PathSegmentInfo segmentInfo = segmentInfos[i];
                // Segments already completed add no time and are skipped.
                if (segmentInfo.CurrentPercentage >= 1)
                {
                    continue;
                }

                // Adds the part of the segment still to cover. For example, a 4-unit segment at
                // 25% adds 3.
                timeToMoveToGetToPoint += segmentInfo.Length * (1 - segmentInfo.CurrentPercentage);
                
 				Vector3 interceptionPointPotential = segmentInfo.PointEnd + hitOffsetFromPawn;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(projectileStartPosition, ref interceptionPointPotential);

                float interceptionTime = Vector3.Distance(projectileStartPosition, interceptionPointPotential) / projectileSpeed;
                float timeToMoveToGetToPointRemaining = (timeToMoveToGetToPoint / movSpeed);
                
                // The ratio is above 1 when the pawn needs longer than the projectile, which later
                // slows the projectile.
                float speedMul = (timeToMoveToGetToPointRemaining / interceptionTime);
                float deltaTimes = Mathf.Abs(timeToMoveToGetToPointRemaining - interceptionTime);
                if (deltaTimes < leastDeltaTimes)
                {
                    leastInterceptionPoint = interceptionPointPotential;
                    leastProjectileSpeedMul = speedMul;
                    leastDeltaTimes = deltaTimes;

                    // Stores the unscaled flight time of the best candidate, which is scaled once
                    // after the loop.
                    flightDuration = interceptionTime;

				if(deltaTimes < epsilon)
                    {
                        break;
                    }
                }
            }

            //Modify projectile speed to ensure the projectile reach the target with the associated movement
            projectileSpeed = projectileSpeed / leastProjectileSpeedMul;
            flightDuration = flightDuration * leastProjectileSpeedMul;
            // Returns the pawn's flat position if every remaining segment was already complete.
            return leastInterceptionPoint;
        }
    }
}
