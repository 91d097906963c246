namespace Cyrotor.Mercury.Presentation {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Cyrotor.Hexagon;
    using Cyrotor.Mercury.Data.World;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.Terrain;
    using Cyrotor.Wwise.Audio;
    using UnityEngine;
    using Diagnostics = Cyrotor.Diagnostics;
    using Services = Cyrotor.Framework.Services;

  
/// <summary>
/// Presents one squadron's aircraft as a group. It builds flight paths for patrol, air strike,
/// missile and nuclear phases, drives each pawn along them, and advances the unit's status when
/// each move completes.
/// </summary>
public class PresentationAirFormation {
    public Cyrotor.Mercury.Simulation.SimulationEntityGUID SquadronGuid;
        public Status CurrentStatus
        {
            get { return currentStatus; }
            set { currentStatus = value; }
        }
        public Cyrotor.Hexagon.Direction MainDirection;
        
        // Fields
        private static readonly int MissileSmokeEventHashName = Animator.StringToHash("Event_00");
        private static readonly int MissileTakeOffEventHashName = Animator.StringToHash("Event_01");
        private static readonly int MissileFalloutEventHashName = Animator.StringToHash("Event_02");

        /// <summary>
        /// Visual centre of the squadron's territory, in wrapped world space. It is the pivot for
        /// the clockwise sort of patrol points.
        /// </summary>
        private Vector3 patrollingCenter;
        /// <summary>
        /// Offset between the wrapped and unwrapped territory centre. StartPatrolling adds it to
        /// the squadron position so take-off starts on the same side of the wrap as the loop.
        /// </summary>
        private Vector3 patrollingCenterDelta;
        private int targetTile;
        private Vector3 targetPosition;
        private Status currentStatus;
        private int delayCounter;
        private IAudioService audioService;
        /// <summary>
        /// Closed, smoothed patrol loop. The last point before smoothing is a copy of the first, so
        /// index Count - 1 meets index 0.
        /// </summary>
        private List<Vector3> patrollingPoints = new List<Vector3>();
        private List<Vector3> sortedTerritoryCenters = new List<Vector3>();
        private List<Vector3> strikeBeginPathPoints = new List<Vector3>();
        private List<Vector3> strikeEndPathPoints = new List<Vector3>();
        private List<PresentationAirUnit> airFormationUnits = new List<PresentationAirUnit>();
        /// <summary>
        /// Scratch list shared by every path builder. It is cleared at the start of each build, so
        /// a build must not be interleaved with another.
        /// </summary>
        private List<Vector3> workingPoints = new List<Vector3>();
        
        public PresentationAirFormation(Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGuid)
        {
            SquadronGuid = squadronGuid;
            audioService = Services.GetService<IAudioService>();
        }

        public enum Status : int
        {
            None = 0,
            Hidden = 1,
            Patrolling = 2,
            Striking = 3,
            Transiting = 4,
            LockForAirStrike = 5,
            End = 6,
        }
        
        /// <summary>
        /// Rebuilds the patrol loop around the squadron's territory, then starts patrolling for
        /// every unit the snapshot marks as Patrolling that is still at None.
        /// </summary>
        private void LaunchPatrolRide()
        {
            patrollingPoints.Clear();
            sortedTerritoryCenters.Clear();
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            SquadronInfo squadronInfo = presentationSquadron.SquadronInfo;
            int territoryIndex = squadronInfo.TerritoryIndex;
            ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
            patrollingCenter = territoryInfo.VisualCenter.ToVector3(false);
            // Example: a centre at x = 10 that wraps to x = 510 gives a delta of 500 on x.
            patrollingCenterDelta = patrollingCenter - territoryInfo.VisualCenter.ToVector3NoCyclicity(false);
            int adjacentCount = territoryInfo.AdjacentTerritoryIndexes.Length;
            for (int i = 0; i < adjacentCount; i++)
            {
                int adjacentTerritoryIndex = territoryInfo.AdjacentTerritoryIndexes[i];
                ref TerritoryInfo adjacentTerritoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[adjacentTerritoryIndex];
                // Edge-of-world territories add no patrol point, so the loop may have fewer points
                // than there are neighbours.
                if (adjacentTerritoryInfo.IsEdgeOfTheWorld)
                {
                    continue;
                }

                Vector3 xZVector = adjacentTerritoryInfo.VisualCenter.ToVector3(false);
                Vector3 xZVector2 = adjacentTerritoryInfo.VisualCenter.ToVector3SamePatch(territoryInfo.VisualCenter, false);
                // On a wrapping map a neighbour can have two positions. Keep whichever is closer
                // on x to the centre, so the loop does not stretch across the whole map.
                if (Mathf.Abs(patrollingCenter.x - xZVector.x) > Mathf.Abs(patrollingCenter.x - xZVector2.x))
                {
                    xZVector = xZVector2;
                }

                Vector3 vector = patrollingCenter - xZVector;
                // Pulls the neighbour point toward the home centre by the inward ratio. With a
                // ratio of 0.3, a neighbour 100 units away ends up 70 units away.
                xZVector += vector * Presentation.PresentationChoreographyController.AirPatrollingInwardRatio;
                // Snaps the pulled point to the centre of its hex, so patrol points sit on tile
                // centres.
                OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(xZVector.ToXZVector2());
                WorldPosition worldPosition = new WorldPosition(offsetCoords);
                xZVector = worldPosition.ToVector3(true);
                xZVector2 = worldPosition.ToVector3SamePatch(territoryInfo.VisualCenter, false);
                // Snapping can move the point across the wrap seam, so the nearer copy is chosen
                // again.
                if (Mathf.Abs(patrollingCenter.x - xZVector.x) > Mathf.Abs(patrollingCenter.x - xZVector2.x))
                {
                    xZVector = xZVector2;
                }

                sortedTerritoryCenters.Add(xZVector + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight);
            }

            // Sorts the points by angle around patrollingCenter. Without the sort the spline would
            // zigzag between neighbours.
            sortedTerritoryCenters.Sort(new Comparison<Vector3>(ClockWiseCompare));
            patrollingPoints.AddRange(sortedTerritoryCenters);
            // Closes the loop by repeating the first point. This needs at least one usable
            // neighbour, otherwise index 0 is out of range.
            patrollingPoints.Add(patrollingPoints[0]);
            Vector3 position = presentationSquadron.Transform.position;
            // Brings every point onto the same wrap copy as the squadron before smoothing, so the
            // spline does not cross the seam.
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position, patrollingPoints);
            // Subdivides the loop with Catmull-Rom at a factor of 10. All later index maths runs
            // on the smoothed list.
            Presentation.PresentationChoreographyController.SmoothCurveCatmullRom(patrollingPoints, 10);
            // Restarts the take-off stagger, so the first unit to launch has no delay.
            delayCounter = 0;
            int num = airFormationUnits.Count;
            for (int j = 0; j < num; j++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[j];
                if (presentationAirUnit == null)
                {
                    continue;
                }

                int squadronUnitIndex = -1;
                // Scans the squadron's unit slots for this pawn's unit. Negative slots are empty.
                // If nothing matches, squadronUnitIndex holds the last valid slot, not -1.
                for (int k = 0; k < squadronInfo.AirUnitIndexes.Length; k++)
                {
                    if (squadronInfo.AirUnitIndexes[k] >= 0)
                    {
                        squadronUnitIndex = squadronInfo.AirUnitIndexes[k];
                        if (presentationAirUnit.SimulationEntityGuid == Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex].UnitGUID)
                        {
                            break;
                        }
                    }
                }

                // Only idle-looking units at None take off, so a unit already flying or landing is
                // not restarted.
                if (squadronUnitIndex != -1
                    && Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex].UnitState == SquadronState.Patrolling
                    && airFormationUnits[j].CurrentStatus == PresentationAirUnit.Status.None)
                {
                    StartPatrolling(j);
                }
            }
        }
        
        /// <summary>
        /// Angular comparison around patrollingCenter on the XZ plane. Points with dx &gt;= 0 sort
        /// after points with dx &lt; 0. Within a half-plane the order follows the cross product,
        /// and ties go to distance.
        /// </summary>
        private int ClockWiseCompare(UnityEngine.Vector3 a, UnityEngine.Vector3 b)
        {
            Vector3 vector = patrollingCenter;
            if (a.x - vector.x >= 0f && b.x - vector.x < 0f)
            {
                return 1;
            }

            if (a.x - vector.x < 0f && b.x - vector.x >= 0f)
            {
                return -1;
            }

            // Both points lie on the vertical line through the centre, where the cross product
            // cannot separate them, so they are ordered by z.
            if (a.x - vector.x == 0f && b.x - vector.x == 0f)
            {
                if (a.z - vector.z >= 0f || b.z - vector.z >= 0f)
                {
                    return a.z > b.z ? 1 : -1;
                }

                return b.z > a.z ? 1 : -1;
            }

            // 2D cross product of a and b relative to the centre. Its sign says which side of the
            // ray to a the point b lies on.
            float num = (a.x - vector.x) * (b.z - vector.z) - (b.x - vector.x) * (a.z - vector.z);
            if (num < 0f)
            {
                return 1;
            }

            if (num > 0f)
            {
                return -1;
            }

            // Collinear points: the one farther from the centre sorts later.
            float num2 = (a.x - vector.x) * (a.x - vector.x) + (a.z - vector.z) * (a.z - vector.z);
            float num3 = (b.x - vector.x) * (b.x - vector.x) + (b.z - vector.z) * (b.z - vector.z);
            return num2 > num3 ? 1 : -1;
        }
        
        /// <summary>
        /// Takes off from the squadron tile, curves into the patrol loop at a slot spaced by unit
        /// index, then follows the rest of the loop. OnLoopComplete continues from there.
        /// </summary>
        private void StartPatrolling(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingTakeOff;
            PresentationPawn presentationPawn = airFormationUnits[unitIndex].MainPawn;
            presentationPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            int num = airFormationUnits.Count;
            // Number of distinct loop points; the closing duplicate is excluded.
            int num2 = patrollingPoints.Count - 1;
            // Spreads units evenly around the loop. Example: 20 distinct points and 4 units give a
            // spacing of 5, so unit 3 enters at index 15. With more units than points the spacing
            // is 0 and every unit enters at index 0.
            int num3 = unitIndex * (num2 / num) % num2;
            // The two points before the entry index wrap around the distinct range. Example: entry
            // 0 with 20 points gives 19 and 18.
            int num4 = (num3 - 1 + num2) % num2;
            int num5 = (num3 - 2 + num2) % num2;
            // Loop direction at the entry point, flattened so height does not tilt the side
            // offset.
            Vector3 vector = PawnHelper.Flatten(patrollingPoints[num3] - patrollingPoints[num4]);
            vector.Normalize();
            Vector2 vector4 = MainDirection.ToVector2();
            Vector3 vector2 = new Vector3(vector4.x, 0f, vector4.y);
            vector2 = Vector3.Normalize(vector2);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            // Moves the start onto the wrap copy that matches the patrol loop.
            position += patrollingCenterDelta;
            workingPoints.Add(position);
            Vector3 vector3 = PawnHelper.Flatten(patrollingPoints[num3] - position);
            vector3.Normalize();
            position += vector2 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
            workingPoints.Add(position);
            // The sign of this cross product's y tells whether the loop entry is to the left or
            // right of the take-off heading. It picks the side the climb curves toward.
            Vector3 vector5 = Vector3.Cross(vector2, vector3);
            vector2 = Vector3.Cross(vector2, Vector3.up);
            // Swings the climb point sideways toward the entry side by AirCurveSidePower.
            position -= vector2 * Presentation.PresentationChoreographyController.AirCurveSidePower * Mathf.Sign(vector5.y);
            workingPoints.Add(position);
            vector2 = Vector3.Cross(vector, Vector3.up);
            position = patrollingPoints[num5];
            // Offsets the approach point sideways from the loop, so the plane curves in rather
            // than joining head-on.
            position += vector2 * Presentation.PresentationChoreographyController.AirCurveSidePower;
            workingPoints.Add(position);
            workingPoints.Add(patrollingPoints[num5]);
            workingPoints.Add(patrollingPoints[num4]);
            workingPoints.Add(patrollingPoints[num3]);
            Vector3 position2 = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            // Places and faces the pawn at the path start before moving, so the first frame does
            // not jump.
            presentationPawn.Transform.position = workingPoints[0];
            presentationPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            // Appends the loop from just after the entry up to the closing point. Example: entry
            // 15 of 20 appends indices 16 to 20.
            workingPoints.AddRange(patrollingPoints.GetRange(num3 + 1, num2 - num3));
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolTakeOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // Staggers take-offs by AirTakeOffDelay per unit already launched in this batch.
            moveAlongPoints.ForceDelay = delayCounter * Presentation.PresentationChoreographyController.AirTakeOffDelay;
            presentationPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLoopComplete));
            delayCounter++;
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Runs when a patrol segment ends. Take-off, enter-loop and loop segments chain into one
        /// more full loop. Exit, landing and lift-off end the chain. Any other status throws.
        /// </summary>
        private void OnLoopComplete(PresentationPawn pawn)
        {
            // The unit may have been removed while flying, and then the callback is ignored.
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            switch (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus)
            {
                case PresentationAirUnit.Status.PatrollingTakeOff:
                case PresentationAirUnit.Status.PatrollingEnterLoop:
                case PresentationAirUnit.Status.PatrollingLoop:
                    airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.PatrollingLoop;
                    workingPoints.Clear();
                    workingPoints.AddRange(patrollingPoints);
                    UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLoopMovementType;
                    PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
                    moveAlongPoints.ForceFlatten = false;
                    moveAlongPoints.ForceFastSteps = true;
                    moveAlongPoints.ForbidLocomotionFreeEvents = true;
                    pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLoopComplete));
                    break;
                case PresentationAirUnit.Status.PatrollingExitLoop:
                case PresentationAirUnit.Status.PatrollingLanding:
                case PresentationAirUnit.Status.PatrollingLiftOff:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Breaks off the patrol from the pawn's current position and heading, and flies a curve
        /// back to the squadron tile.
        /// </summary>
        private void StopPatrolling(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingLanding;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            workingPoints.Clear();
            Vector3 forward = PawnHelper.Flatten(mainPawn.Transform.forward);
            forward = Vector3.Normalize(forward);
            Vector3 position = mainPawn.Transform.position;
            Vector3 vector = position;
            workingPoints.Add(vector);
            // Keeps going straight for a short distance first, so the turn starts from the current
            // heading.
            vector += forward * Presentation.PresentationChoreographyController.AirCurveForwardPower;
            workingPoints.Add(vector);
            Vector2 vector3 = MainDirection.ToVector2();
            Vector3 vector2 = new Vector3(vector3.x, 0f, vector3.y);
            vector2 = Vector3.Normalize(vector2);
            Vector3 vector4 = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).WorldPosition.ToVector3(true);
            Vector3 vector5 = vector4 + vector2 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // Puts the landing tile on the pawn's side of the wrap before the direction to it is
            // computed.
            Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref vector4);
            vector2 = Vector3.Normalize(PawnHelper.Flatten(vector4 - position));
            // Horizontal perpendicular to the direction home, rotated 90 degrees about up.
            Vector3 vector6 = Quaternion.AngleAxis(90f, Vector3.up) * vector2;
            Vector3 vector7 = vector5 + vector6 * Presentation.PresentationChoreographyController.AirTakeOffLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
            float num = Vector3.Dot(vector2, forward);
            // Side bulge grows as the pawn faces away from home. Heading straight home (dot 1)
            // gives 0. Heading directly away (dot -1) gives the full AirCurveSidePower, for
            // example 40.
            float num2 = (1f - num) * Presentation.PresentationChoreographyController.AirCurveSidePower / 2f;
            vector += vector6 * num2;
            workingPoints.Add(vector);
            vector = vector7 + vector6 * num2;
            workingPoints.Add(vector);
            workingPoints.Add(vector7);
            workingPoints.Add(vector5);
            // Ends on the squadron tile itself. OnLandComplete hides the pawn there.
            workingPoints.Add(vector4);
            Vector3 transformPosition = mainPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(transformPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLandingMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLandComplete));
        }
        
        /// <summary>
        /// Climbs straight ahead out of sight from wherever the pawn is. OnLiftOffComplete hides it
        /// and resets the status to None.
        /// </summary>
        private void StartAirPatrolLiftOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingLiftOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            Vector3 forward = mainPawn.Transform.forward;
            Vector3 vector = new Vector3(forward.x, 0f, forward.z);
            vector = Vector3.Normalize(vector);
            Vector3 position = mainPawn.Transform.position;
            workingPoints.Add(position);
            position += vector * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + vector * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 position2 = mainPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLiftOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLiftOffComplete));
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Hides the pawn before the index lookup, so it is hidden even if the unit was already
        /// removed.
        /// </summary>
        private void OnLiftOffComplete(PresentationPawn pawn)
        {
            pawn.ForceVisualStatus(PresentationVisualStatus.Hidden);
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Re-enters the patrol loop from out of sight at a slot spaced by unit index, then loops.
        /// </summary>
        private void JoinAirPatrolLoop(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingEnterLoop;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            // Unlike StartPatrolling this uses the full count, so the closing duplicate can be
            // chosen. Example: 21 points and 4 units give a spacing of 5, so unit 2 enters at 10.
            int num = patrollingPoints.Count;
            int num2 = airFormationUnits.Count;
            int num3 = unitIndex * (num / num2) % num;
            // At index 0 there is no previous point, so the direction comes from the next point
            // instead.
            Vector3 vector = num3 == 0 ? patrollingPoints[num3 + 1] - patrollingPoints[num3] : patrollingPoints[num3] - patrollingPoints[num3 - 1];
            vector = Vector3.Normalize(vector);
            Vector3 position = patrollingPoints[num3];
            Vector3 vector3 = position - vector * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // Starts behind the entry point, up at out-of-sight height, so the plane appears to
            // descend into the loop.
            Vector3 vector4 = vector3 - vector * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(vector4);
            workingPoints.Add(vector3);
            workingPoints.Add(position);
            Vector3 position2 = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            // Appends the loop from the entry point to the end. The entry point is already the
            // last path point, so it appears twice.
            workingPoints.AddRange(patrollingPoints.GetRange(num3, num - num3));
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLoopMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLoopComplete));
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Reacts to a unit's new simulation state: Idle lands it and Patrolling launches it. Other
        /// states only matter when the unit is unknown, which creates the missing units.
        /// </summary>
        private void RefreshPatrolRide(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID, Cyrotor.Mercury.Simulation.SquadronState squadronState)
        {
            int num = GetUnitIndexFromUnitGUID(simulationEntityGUID);
            if (num != -1)
            {
                if (squadronState == SquadronState.Idle)
                {
                    StopPatrolling(num);
                    return;
                }

                if (squadronState == SquadronState.Patrolling)
                {
                    StartPatrolling(num);
                }
            }
            else
            {
                // Creates every missing unit of the squadron, then looks this one up again.
                CreatePresentationAirFormationUnits();
                num = GetUnitIndexFromUnitGUID(simulationEntityGUID);
                if (squadronState == SquadronState.Patrolling)
                {
                    StartPatrolling(num);
                }
            }
        }
        
        /// <summary>
        /// Switches the formation into striking mode and makes sure every squadron unit has a
        /// presentation.
        /// </summary>
        public void InitializePresentationAirStrikeFormation()
        {
            currentStatus = Status.Striking;
            CreatePresentationAirFormationUnits();
        }
        
        /// <summary>
        /// True while any unit is still flying a defence dive during a strike.
        /// </summary>
        public bool IsFinishingDefense()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                if (airFormationUnits[i].CurrentStatus == PresentationAirUnit.Status.AirStrikeDefense)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True while any unit is still falling after being hit.
        /// </summary>
        public bool IsFinishingDogfight()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                if (airFormationUnits[i].CurrentStatus == PresentationAirUnit.Status.AirStrikeCrashing)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True while any bomber is on its run in or out, or a missile is still dropping.
        /// </summary>
        public bool IsFinishingAirStrike()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[i];
                if (presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.AirStrikeJoinPath
                    || presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.AirStrikeExitPath
                    || presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.MissileStrikeDropping)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True while any unit is neither at rest (None) nor crashed.
        /// </summary>
        public bool IsReturningAirStrike()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[i];
                if (presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.None && presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.AirStrikeCrashed)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True once any unit is within AirStrikeDefenderRange of the target, measured on XZ only,
        /// so altitude does not count.
        /// </summary>
        public bool IsInDefenderRange()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                PresentationPawn mainPawn = airFormationUnits[i].MainPawn;
                Vector3 position = targetPosition;
                Vector3 vector = ((Component)mainPawn).transform.position;
                // Compares against the target copy nearest this pawn on the wrapping map.
                Presentation.PresentationWorldController.UnifyPositionCyclicity(targetPosition, ref vector);
                Vector2 vector2 = position.ToXZVector2();
                if (Vector2.Distance(vector.ToXZVector2(), vector2) < Presentation.PresentationChoreographyController.AirStrikeDefenderRange)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Drops one ballistic projectile from every flying unit with ability flag 1 and a second
        /// projectile. It also schedules each strike hit to land when its bomb arrives.
        /// </summary>
        public void LaunchBomb()
        {
            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[i];
                if (presentationAirUnit == null
                    || !presentationAirUnit.Definition.TagAsAbilities[1]
                    || presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.AirStrikeCrashing
                    || presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.AirStrikeCrashed)
                {
                    continue;
                }

                PresentationPawn mainPawn = presentationAirUnit.MainPawn;
                ProjectileAsset secondProjectile = mainPawn.MainSubPawn.SecondProjectile;
                if (secondProjectile == null)
                {
                    continue;
                }

                Vector3 forward = ((Component)mainPawn).transform.forward;
                Vector3 up = ((Component)mainPawn).transform.up;
                Vector3 position = ((Component)mainPawn).transform.position;
                // Aim point: the target tile plus three quarters of the unit's formation offset,
                // so bombs land close together but not on one point.
                Vector3 airStrikeFormationOffset = new WorldPosition(targetTile).ToVector3NoCyclicity(true) + presentationAirUnit.AirStrikeFormationOffset * 0.75f;
                Vector3 vector = airStrikeFormationOffset;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref vector);
                float speed = secondProjectile.Speed;
                // Flight time is distance over projectile speed. Example: 300 units at speed 150
                // take 2 seconds, which is also the hit delay.
                float speed2 = (position - vector).magnitude / speed;
                OffsetCoords tileCoords = TerrainHexagonMath.PlanePositionToOffsetHex(airStrikeFormationOffset.ToXZVector2());
                float shoreElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(TerrainHexagonMath.ShoreElevationStep);
                // The impact material is water when the tile is below shore elevation or is a
                // lake, and ground otherwise.
                bool isBelowShore = Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(tileCoords) < shoreElevation;
                bool isLake = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider.IsLake(tileCoords);
                int tileIndex = isBelowShore || isLake ? ProjectileAsset.WaterMaterial.GetHashCode() : ProjectileAsset.GroundMaterial.GetHashCode();
                PresentationProjectileManager.Instance.LaunchProjectile(secondProjectile, position, forward, up, vector, speed2, tileIndex, PresentationProjectileManager.ProjectileTrajectory.Ballistics);
                PresentationAirStrike presentationAirStrike = Presentation.PresentationAirStrikeReportController.GetAirStrikeFromAttackerUnit(presentationAirUnit);
                Presentation.PresentationAirStrikeReportController.ScheduleAirStrikeHit(presentationAirStrike, speed2);
            }
        }
        
        /// <summary>
        /// Sends every unit that did not crash home to land.
        /// </summary>
        public void LandAfterAirStrike()
        {
            int num = airFormationUnits.Count;
            for (int i = 0; i < num; i++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[i];
                if (presentationAirUnit != null
                    && presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.AirStrikeCrashing
                    && presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.AirStrikeCrashed)
                {
                    PresentationPawn mainPawn = presentationAirUnit.MainPawn;
                    StartLanding(mainPawn);
                }
            }
        }
        
        /// <summary>
        /// Builds the shared strike paths through the target, in and out along the given direction,
        /// then starts every unit on its formation-offset copy of the in-path.
        /// </summary>
        public void JoinAirStrikePath(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            WorldPosition worldPosition = new WorldPosition(targetTile);
            // The target point is raised to strike height. The out-path begins here too.
            Vector3 vector = worldPosition.ToVector3(true) + Vector3.up * Presentation.PresentationChoreographyController.AirStrikeHeight;
            targetPosition = vector;
            Vector3 vector2 = new Vector3(direction.ToVector2().x, 0f, direction.ToVector2().y);
            vector2.Normalize();
            Vector3 vector3 = vector - vector2 * Presentation.PresentationChoreographyController.AirStrikeLengthBeforeBombing;
            Vector3 vector4 = vector3 - vector2 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // First in-path point: behind the target, beyond the take-off length, up at
            // out-of-sight height.
            Vector3 vector5 = vector4 - vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            strikeBeginPathPoints.Clear();
            strikeBeginPathPoints.Add(vector5);
            strikeBeginPathPoints.Add(vector4);
            strikeBeginPathPoints.Add(vector3);
            strikeBeginPathPoints.Add(vector);
            Vector3 vector6 = worldPosition.ToVector3(true);
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(vector6, strikeBeginPathPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(strikeBeginPathPoints, -1f);
            Vector3 vector7 = vector + vector2 * Presentation.PresentationChoreographyController.AirStrikeLengthAfterBombing;
            Vector3 vector8 = vector7 + vector2 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // Last out-path point: past the target, climbing out of sight.
            vector5 = vector8 + vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            strikeEndPathPoints.Clear();
            strikeEndPathPoints.Add(vector);
            strikeEndPathPoints.Add(vector7);
            strikeEndPathPoints.Add(vector8);
            strikeEndPathPoints.Add(vector5);
            // The out-path is not smoothed here. OnJoinPathComplete smooths each unit's copy after
            // adding its offset.
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(vector6, strikeEndPathPoints);
            int count = airFormationUnits.Count;
            // Picks the formation layout made for exactly this many units. The list must hold a
            // definition for every possible size, and an empty formation would index -1.
            Cyrotor.Mercury.Data.PresentationFormationDefinition presentationFormationDefinition = Presentation.PresentationChoreographyController.AirStrikeFormations[count - 1];
            for (int num = 0; num < count; num++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[num];
                if (presentationAirUnit == null)
                {
                    continue;
                }

                // Unit n uses dummy n of that layout, scaled by the formation multiplier.
                Vector3 position = presentationFormationDefinition.Dummies[num].Position * Presentation.PresentationChoreographyController.AirStrikeFormationMultiplier;
                presentationAirUnit.AirStrikeFormationOffset = position;
                StartJoiningPath(num);
            }
        }
        
        /// <summary>
        /// Adds a presentation for a strike participant that is not yet in the formation. A unit
        /// already present is left as it is.
        /// </summary>
        public void AddAirStrikeEntity(Cyrotor.Mercury.Interop.AirStrikeReportEntityInfo airStrikeReportEntityInfo)
        {
            WorldPosition worldPosition = airStrikeReportEntityInfo.WorldPosition;
            int squadronUnitPoolIndex = airStrikeReportEntityInfo.SquadronUnitPoolIndex;
            SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitPoolIndex];
            int num = -1;
            int num2 = airFormationUnits.Count;
            for (int i = 0; i < num2; i++)
            {
                if ((SimulationEntityGUID)airFormationUnits[i].SimulationEntityGuid == airStrikeReportEntityInfo.EntityGuid)
                {
                    num = i;
                    break;
                }
            }

            if (num == -1)
            {
                CreateAirFormationUnit(squadronUnitInfo, worldPosition);
            }
        }
        
        /// <summary>
        /// Sends a hit unit straight ahead and down to the ground hex under the end point.
        /// OnCrashComplete then marks it crashed.
        /// </summary>
        public void StartCrashPath(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeCrashing;
            workingPoints.Clear();
            Vector3 forward = ((Component)pawn).transform.forward;
            Vector3 position = ((Component)pawn).transform.position;
            workingPoints.Add(position);
            Vector3 vector = position + forward * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(vector);
            Vector3 vector2 = vector + forward * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength;
            OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(vector2.ToXZVector2());
            // Snaps the end to the ground height of its hex, so the fall ends on the terrain.
            vector2 = new WorldPosition(offsetCoords).ToVector3(true);
            workingPoints.Add(vector2);
            Vector3 position2 = ((Component)pawn).transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            // The crash uses the default movement type, not one set by the choreography
            // controller.
            UnitMovementType unitMovementType = default(UnitMovementType);
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnCrashComplete));
            PostAudioEvent(unitIndexFromUnitGUID);
            // Damage effect plays during the fall and stops in OnCrashComplete.
            pawn.MainSubPawn.StartFreeEvent(PresentationUnit.DamagedFreeEventNameHash);
        }
        
        /// <summary>
        /// Flies a defender along a path given by the caller. The path needs at least two points,
        /// because the heading is taken from the first two.
        /// </summary>
        public void StartDefensePath(PresentationPawn pawn, List<UnityEngine.Vector3> defensePath)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeDefense;
            workingPoints.Clear();
            workingPoints.AddRange(defensePath);
            pawn.Transform.position = workingPoints[0];
            pawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            pawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirAttackMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnAttackPathComplete));
            PostAudioEvent(unitIndexFromUnitGUID);
        }
        
        /// <summary>
        /// Takes off from the squadron tile and climbs out of sight. OnAirStrikeTakeOffComplete
        /// hides the pawn until the strike path starts.
        /// </summary>
        private void StartAirStrikeTakeOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.AirStrikeTakeOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            Vector2 vector = MainDirection.ToVector2();
            Vector3 vector2 = new Vector3(vector.x, 0f, vector.y);
            vector2 = Vector3.Normalize(vector2);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            workingPoints.Add(position);
            position += vector2 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 position2 = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLiftOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // Uses the same stagger counter as patrol take-offs. PrepareForAirStrike resets it for
            // attackers.
            moveAlongPoints.ForceDelay = delayCounter * Presentation.PresentationChoreographyController.AirTakeOffDelay;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnAirStrikeTakeOffComplete));
            delayCounter++;
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Hides the pawn and resets the status to None, ready for the strike path.
        /// </summary>
        private void OnAirStrikeTakeOffComplete(PresentationPawn pawn)
        {
            pawn.ForceVisualStatus(PresentationVisualStatus.Hidden);
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Flies this unit along the shared in-path, shifted by its formation offset.
        /// </summary>
        private void StartJoiningPath(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.AirStrikeJoinPath;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            // The pawn faces along the whole in-path first, so TransformDirection turns the
            // formation offset into that heading rather than the pawn's old one.
            Vector3 normalized = strikeBeginPathPoints[strikeBeginPathPoints.Count - 1] - strikeBeginPathPoints[0];
            normalized.Normalize();
            mainPawn.Transform.forward = normalized;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            Vector3 vector2 = mainPawn.Transform.TransformDirection(airFormationUnits[unitIndex].AirStrikeFormationOffset);
            workingPoints.Clear();
            int count = strikeBeginPathPoints.Count;
            for (int i = 0; i < count; i++)
            {
                Vector3 vector3 = strikeBeginPathPoints[i] + vector2;
                workingPoints.Add(vector3);
            }

            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirStrikeMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnJoinPathComplete));
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Reached the target: drops bombs, then flies this unit along the shared out-path.
        /// </summary>
        private void OnJoinPathComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            // Ignores stale callbacks once the unit has moved on to another phase, for example a
            // crash.
            if (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.AirStrikeJoinPath)
            {
                return;
            }

            // LaunchBomb drops for every eligible unit, not only this one, so only the first unit
            // to finish its in-path triggers it.
            if (!airFormationUnits.Any(unit => unit != null
                && (unit.CurrentStatus == PresentationAirUnit.Status.AirStrikeExitPath
                    || unit.CurrentStatus == PresentationAirUnit.Status.Hidden)))
            {
                LaunchBomb();
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeExitPath;
            Vector3 vector = pawn.Transform.TransformDirection(airFormationUnits[unitIndexFromUnitGUID].AirStrikeFormationOffset);
            workingPoints.Clear();
            int count = strikeEndPathPoints.Count;
            for (int i = 0; i < count; i++)
            {
                Vector3 vector2 = strikeEndPathPoints[i] + vector;
                // The last point is pushed farther along the offset, so the formation fans out as
                // it leaves.
                if (i == count - 1)
                {
                    vector2 += vector * Presentation.PresentationChoreographyController.AirStrikeEndSidePower;
                }

                workingPoints.Add(vector2);
            }

            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirStrikeMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnExitPathComplete));
        }
        
        /// <summary>
        /// End of the out-path: the unit stays hidden until it lands or patrols again.
        /// </summary>
        private void OnExitPathComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            if (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.AirStrikeExitPath)
            {
                return;
            }

            pawn.SetVisualStatus(PresentationVisualStatus.Hidden, false);
            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.Hidden;
        }
        
        /// <summary>
        /// Lands a striking unit: it appears high behind the squadron tile, shifted by its
        /// formation offset, and descends onto the tile.
        /// </summary>
        private void StartLanding(PresentationPawn pawn)
        {
            // Forced hide before the lookup and re-show, so whatever visual state was left over is
            // reset first.
            pawn.ForceVisualStatus(PresentationVisualStatus.Hidden);
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeLanding;
            pawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            Vector3 vector = pawn.Transform.TransformDirection(airFormationUnits[unitIndexFromUnitGUID].AirStrikeFormationOffset);
            workingPoints.Clear();
            Vector2 vector2 = MainDirection.ToVector2();
            Vector3 vector3 = new Vector3(vector2.x, 0f, vector2.y);
            vector3 = Vector3.Normalize(vector3);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            // With no squadron to land on, the landing finishes at once. The status is already
            // AirStrikeLanding, so OnLandComplete accepts it.
            if (presentationSquadron == null)
            {
                OnLandComplete(pawn);
                return;
            }

            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            Vector3 vector4 = position + vector3 * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // The descent is split into two half steps of length and height. The offset is applied
            // to the upper points only, so all units converge on the tile.
            Vector3 vector5 = vector4 + vector3 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength * 0.5f + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight * 0.5f;
            vector5 += vector;
            Vector3 vector6 = vector5 + vector3 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength * 0.5f + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight * 0.5f;
            vector6 += vector;
            workingPoints.Add(vector6);
            workingPoints.Add(vector5);
            workingPoints.Add(vector4);
            workingPoints.Add(position);
            Vector3 position2 = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            pawn.Transform.position = workingPoints[0];
            pawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLandingMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLandComplete));
        }
        
        /// <summary>
        /// Completes a crash. The pawn becomes invisible but stays enabled, its effects stop, and
        /// the destruction sound plays.
        /// </summary>
        private void OnCrashComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            if (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.AirStrikeCrashing)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeCrashed;
            pawn.SetVisualStatus(PresentationVisualStatus.InvisibleButEnabled, false);
            pawn.MainSubPawn.StopFreeEvent(PresentationUnit.DamagedFreeEventNameHash);
            pawn.MainSubPawn.SetAliveFreeEvent(false);
            PostAudioEvent(unitIndexFromUnitGUID);
        }
        
        /// <summary>
        /// End of a defence dive: hide the pawn, unless the unit has since entered another phase.
        /// </summary>
        private void OnAttackPathComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            if (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.AirStrikeDefense)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.Hidden;
            pawn.SetVisualStatus(PresentationVisualStatus.Hidden, false);
        }
        
        /// <summary>
        /// Drops every unit onto the target tile. The direction argument is not used; drop paths
        /// follow MainDirection.
        /// </summary>
        public void StartMissileStrikePath(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                if (airFormationUnits[num] != null)
                {
                    StartMissileStrikePath(num);
                }
            }
        }
        
        /// <summary>
        /// Missile launch: rises from below the squadron tile by the silo depth, then climbs out of
        /// sight. The launch and smoke effects run until OnMissileStrikeTakeOffComplete.
        /// </summary>
        private void StartMissileStrikeTakeOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.MissileStrikeTakeOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Standard);
            workingPoints.Clear();
            Vector2 vector = MainDirection.ToVector2();
            Vector3 vector2 = new Vector3(vector.x, 0f, vector.y);
            vector2 = Vector3.Normalize(vector2);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true) - Vector3.up * Presentation.PresentationChoreographyController.MissileSiloDepth;
            workingPoints.Add(position);
            position += Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            position = position + vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 position2 = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.MissileTakeOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // Fixed pre-launch hold rather than the per-unit stagger, so every missile waits
            // MissilePreTakeOffDuration.
            moveAlongPoints.ForceDelay = Presentation.PresentationChoreographyController.MissilePreTakeOffDuration;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnMissileStrikeTakeOffComplete));
            mainPawn.MainSubPawn.StartFreeEvent(MissileTakeOffEventHashName);
            mainPawn.MainSubPawn.StartFreeEvent(MissileSmokeEventHashName);
            PostAudioEvent(unitIndex);
        }
        
        private void OnMissileStrikeTakeOffComplete(PresentationPawn pawn)
        {
            pawn.ForceVisualStatus(PresentationVisualStatus.Hidden);
            pawn.MainSubPawn.StopFreeEvent(MissileTakeOffEventHashName);
            pawn.MainSubPawn.StopFreeEvent(MissileSmokeEventHashName);
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Missile descent: moves the unit to the target tile and flies in from out of sight along
        /// the opposite of MainDirection, ending silo depth below the tile.
        /// </summary>
        private void StartMissileStrikePath(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.MissileStrikeDropping;
            WorldPosition worldPosition = new WorldPosition(targetTile);
            // Moves the unit's world position first, so the pawn and its effects belong to the
            // target tile.
            airFormationUnits[unitIndex].UpdatePosition(worldPosition);
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.ForceVisualStatus(PresentationVisualStatus.Standard);
            workingPoints.Clear();
            Vector2 vector = MainDirection.GetOppositeDirection().ToVector2();
            Vector3 vector2 = new Vector3(vector.x, 0f, vector.y);
            vector2 = Vector3.Normalize(vector2);
            Vector3 position = worldPosition.ToVector3(true);
            position -= Vector3.up * Presentation.PresentationChoreographyController.MissileSiloDepth;
            Vector3 vector3 = position + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            Vector3 vector4 = vector3 + vector2 * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(vector4);
            workingPoints.Add(vector3);
            workingPoints.Add(position);
            Vector3 position2 = worldPosition.ToVector3(true);
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position2, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.MissileStrikeMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnMissileDropComplete));
            mainPawn.MainSubPawn.StartFreeEvent(MissileSmokeEventHashName);
            mainPawn.MainSubPawn.StartFreeEvent(MissileFalloutEventHashName);
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Impact: the hit is scheduled with zero delay, because the missile itself has arrived.
        /// Then the unit is hidden and its effects stop.
        /// </summary>
        private void OnMissileDropComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndexFromUnitGUID];
            if (presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.MissileStrikeDropping)
            {
                return;
            }

            PresentationAirStrike presentationAirStrike = Presentation.PresentationAirStrikeReportController.GetAirStrikeFromAttackerUnit(presentationAirUnit);
            Presentation.PresentationAirStrikeReportController.ScheduleAirStrikeHit(presentationAirStrike, 0f);
            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.MissileStrikeExplosed;
            airFormationUnits[unitIndexFromUnitGUID].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Hidden);
            pawn.MainSubPawn.StopFreeEvent(MissileSmokeEventHashName);
            pawn.MainSubPawn.StopFreeEvent(MissileFalloutEventHashName);
            PostAudioEvent(unitIndexFromUnitGUID);
        }
        
        /// <summary>
        /// Launches only the units that were put into nuclear preparation. The direction argument
        /// is not used.
        /// </summary>
        public void StartNuclearStrikeTakeOff(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[num];
                if (presentationAirUnit != null && presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.NuclearStrikePreparation)
                {
                    StartMissileStrikeTakeOff(num);
                }
            }
        }
        
        /// <summary>
        /// Cancels preparation for every unit present, whatever its status.
        /// </summary>
        public void CancelNuclearStrike()
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                if (airFormationUnits[num] != null)
                {
                    CancelNuclearStrike(num);
                }
            }
        }
        
        /// <summary>
        /// Shows the unit standing on its silo pointing straight up, waiting for
        /// StartNuclearStrikeTakeOff.
        /// </summary>
        private void StartNuclearPreparation(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.NuclearStrikePreparation;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Standard);
            mainPawn.Transform.forward = Vector3.up;
            PostAudioEvent(unitIndex);
        }
        
        private void CancelNuclearStrike(int unitIndex)
        {
            // NuclearStrikeCancel is held only for PostAudioEvent, which plays nothing for it. The
            // unit ends at None.
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.NuclearStrikeCancel;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Hidden);
            PostAudioEvent(unitIndex);
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Starts patrol presentation: creates all units, builds the loop and launches patrolling
        /// units.
        /// </summary>
        public void InitializePresentationAirFormation()
        {
            currentStatus = Status.Patrolling;
            CreatePresentationAirFormationUnits();
            LaunchPatrolRide();
        }
        
        /// <summary>
        /// Same steps as initialisation, used when rebuilding from a saved or reloaded state.
        /// </summary>
        public void RestorePresentationAirFormation()
        {
            currentStatus = Status.Patrolling;
            CreatePresentationAirFormationUnits();
            LaunchPatrolRide();
        }
        
        public void Release()
        {
            DestroyPresentationAirUnits();
        }
        
        /// <summary>
        /// Removes units that are no longer in the squadron, or whose unit definition changed.
        /// Iterating backwards keeps earlier indices valid while RemoveAirUnit shrinks the list.
        /// </summary>
        public void RemoveObsoleteAirUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            for (int i = airFormationUnits.Count - 1; i >= 0; i--)
            {
                int num = -1;
                PresentationAirUnit current = airFormationUnits[i];
                SimulationEntityGUID simulationEntityGUID = (SimulationEntityGUID)current.SimulationEntityGuid;
                int num2 = squadronInfo.AirUnitIndexes.Length;
                for (int num3 = 0; num3 < num2; num3++)
                {
                    int squadronUnitIndex = squadronInfo.AirUnitIndexes[num3];
                    if (squadronUnitIndex < 0)
                    {
                        continue;
                    }

                    SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex];
                    if ((SimulationEntityGUID)squadronUnitInfo.UnitGUID == simulationEntityGUID)
                    {
                        // Same GUID but a different definition name means the presentation is out
                        // of date. Leaving num at -1 removes it.
                        if (squadronUnitInfo.UnitInfo.UnitDefinitionName != ((Cyrotor.Mercury.Data.OdinDatatableElement)current.Definition).Name)
                        {
                            break;
                        }

                        num = num3;
                        break;
                    }
                }

                if (num == -1)
                {
                    RemoveAirUnit(simulationEntityGUID);
                }
            }
        }
        
        /// <summary>
        /// Syncs units with the snapshot. Unknown units are created, and units whose state changed
        /// are re-routed. The take-off stagger restarts at zero.
        /// </summary>
        public void RefreshAirUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            int count = squadronInfo.AirUnitIndexes.Length;
            delayCounter = 0;
            for (int num = 0; num < count; num++)
            {
                int squadronUnitIndex = squadronInfo.AirUnitIndexes[num];
                if (squadronUnitIndex == -1)
                {
                    continue;
                }

                SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex];
                int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(squadronUnitInfo.UnitInfo.SimulationEntityGUID);
                if (unitIndexFromUnitGUID == -1)
                {
                    RefreshPatrolRide((SimulationEntityGUID)squadronUnitInfo.UnitGUID, squadronUnitInfo.UnitState);
                }
                else if (airFormationUnits[unitIndexFromUnitGUID].SquadronUnitInfo.UnitState != squadronUnitInfo.UnitState)
                {
                    // The stored info is updated before re-routing, so later comparisons use the
                    // new state.
                    airFormationUnits[unitIndexFromUnitGUID].SquadronUnitInfo = squadronUnitInfo;
                    RefreshPatrolRide((SimulationEntityGUID)squadronUnitInfo.UnitGUID, squadronUnitInfo.UnitState);
                }
            }
        }
        
        /// <summary>
        /// Releases and removes one unit. An unknown GUID only logs an error.
        /// </summary>
        public void RemoveAirUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(simulationEntityGUID);
            if (unitIndexFromUnitGUID != -1)
            {
                airFormationUnits[unitIndexFromUnitGUID].Release(PresentationEntity.ReleasePolicy.Default);
                airFormationUnits.RemoveAt(unitIndexFromUnitGUID);
                return;
            }

            Diagnostics.LogError(string.Format("RemoveAirUnit called to remove guid #{0} but cannot be found!", simulationEntityGUID));
        }
        
        /// <summary>
        /// Defenders with ability flag 19 that are in the air lift off out of sight. Attackers are
        /// routed by ability flags: 19 lifts off or takes off, 1 takes off to bomb, 18 launches a
        /// missile, 17 prepares a nuclear strike.
        /// </summary>
        public void PrepareForAirStrike(BattleGroupRoleType role, List<Cyrotor.Mercury.Simulation.SimulationEntityGUID> unitGUIDs)
        {
            if (role == BattleGroupRoleType.Defender)
            {
                int count = airFormationUnits.Count;
                for (int num2 = 0; num2 < count; num2++)
                {
                    PresentationAirUnit current = airFormationUnits[num2];
                    if (unitGUIDs.Contains((SimulationEntityGUID)current.SimulationEntityGuid)
                        && current.Definition.TagAsAbilities[19]
                        && current.CurrentStatus != PresentationAirUnit.Status.None)
                    {
                        StartAirPatrolLiftOff(num2);
                    }
                }

                return;
            }

            if (role == BattleGroupRoleType.Attacker)
            {
                delayCounter = 0;
                int count2 = airFormationUnits.Count;
                for (int num4 = 0; num4 < count2; num4++)
                {
                    PresentationAirUnit current2 = airFormationUnits[num4];
                    if (!unitGUIDs.Contains((SimulationEntityGUID)current2.SimulationEntityGuid))
                    {
                        continue;
                    }

                    if (current2.Definition.TagAsAbilities[19])
                    {
                        // Already airborne on patrol, so the unit climbs away from where it is
                        // rather than taking off again.
                        if (current2.CurrentStatus != PresentationAirUnit.Status.None)
                        {
                            StartAirPatrolLiftOff(num4);
                        }
                        else
                        {
                            StartAirStrikeTakeOff(num4);
                        }
                    }
                    else
                    {
                        // These checks are not exclusive. After one starts, the status is no
                        // longer None, so a later flag does not fire for the same unit.
                        if (current2.Definition.TagAsAbilities[1] && current2.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartAirStrikeTakeOff(num4);
                        }

                        if (current2.Definition.TagAsAbilities[18] && current2.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartMissileStrikeTakeOff(num4);
                        }

                        if (current2.Definition.TagAsAbilities[17] && current2.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartNuclearPreparation(num4);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The squadron moved, so every unit is relocated and the patrol loop rebuilt around the
        /// new territory.
        /// </summary>
        public void OnPositionChange()
        {
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                airFormationUnits[num].UpdatePosition(presentationSquadron.WorldPosition);
            }

            LaunchPatrolRide();
        }
        
        /// <summary>
        /// True while any listed unit is still busy. A unit waiting in nuclear preparation counts
        /// as ready.
        /// </summary>
        public bool IsPreparingAirStrike(List<Cyrotor.Mercury.Simulation.SimulationEntityGUID> unitGUIDs)
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[num];
                if (unitGUIDs.Contains((SimulationEntityGUID)presentationAirUnit.SimulationEntityGuid)
                    && presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.None
                    && presentationAirUnit.CurrentStatus != PresentationAirUnit.Status.NuclearStrikePreparation)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Returns units with ability flag 19 that the simulation still marks Patrolling to the
        /// patrol loop after a strike.
        /// </summary>
        public void PatrolAfterAirStrike()
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[num];
                if (presentationAirUnit != null
                    && presentationAirUnit.Definition.TagAsAbilities[19]
                    && presentationAirUnit.SquadronUnitInfo.UnitState == SquadronState.Patrolling)
                {
                    JoinAirPatrolLoop(num);
                }
            }
        }
        
        public bool TryGetAirUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGuid, out PresentationAirUnit airUnit)
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                if ((SimulationEntityGUID)airFormationUnits[num].SimulationEntityGuid == entityGuid)
                {
                    airUnit = airFormationUnits[num];
                    return true;
                }
            }

            airUnit = null;
            return false;
        }
        
        internal void OnUpdate()
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                airFormationUnits[num].OnUpdate();
            }
        }
        
        internal void OnLateUpdate()
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                airFormationUnits[num].OnLateUpdate();
            }
        }
        
        /// <summary>
        /// Creates presentations for squadron units that have none. Existing ones are kept, and
        /// creating them twice is harmless.
        /// </summary>
        private void CreatePresentationAirFormationUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            // New units start on the squadron's tile.
            WorldPosition worldPosition = new WorldPosition(squadronInfo.TileIndex);
            int count = squadronInfo.AirUnitIndexes.Length;
            for (int num3 = 0; num3 < count; num3++)
            {
                int squadronUnitIndex = squadronInfo.AirUnitIndexes[num3];
                if (squadronUnitIndex < 0)
                {
                    continue;
                }

                SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex];
                int num = -1;
                int unitCount = airFormationUnits.Count;
                for (int num2 = 0; num2 < unitCount; num2++)
                {
                    if (airFormationUnits[num2].SimulationEntityGuid == squadronUnitInfo.UnitGUID)
                    {
                        num = num2;
                        break;
                    }
                }

                if (num == -1)
                {
                    CreateAirFormationUnit(squadronUnitInfo, worldPosition);
                }
            }
        }
        
        /// <summary>
        /// Instantiates the shared air unit prefab and registers it. List order is the unit index
        /// used for formation slots.
        /// </summary>
        private void CreateAirFormationUnit(Cyrotor.Mercury.Interop.SquadronUnitInfo squadronUnitInfo, Cyrotor.Mercury.WorldPosition worldPosition)
        {
            PresentationAirUnit presentationAirUnit = UnityEngine.Object.Instantiate<PresentationAirUnit>(PresentationEntityFactoryControllerSettings.Instance.PresentationAirUnitPrefab);
            presentationAirUnit.Initialize(this, squadronUnitInfo, worldPosition);
            airFormationUnits.Add(presentationAirUnit);
        }
        
        /// <summary>
        /// Releases every unit without clearing the list, so the formation must not be used after
        /// Release.
        /// </summary>
        private void DestroyPresentationAirUnits()
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                airFormationUnits[num].Release(PresentationEntity.ReleasePolicy.Default);
            }
        }
        
        /// <summary>
        /// Linear search by GUID. It returns -1 when the GUID is absent, and null entries are
        /// skipped.
        /// </summary>
        private int GetUnitIndexFromUnitGUID(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID)
        {
            int count = airFormationUnits.Count;
            for (int num = 0; num < count; num++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[num];
                if (presentationAirUnit != null && (SimulationEntityGUID)presentationAirUnit.SimulationEntityGuid == unitGUID)
                {
                    return num;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Finishes a patrol or strike landing: plays the landing sound, hides the pawn and resets
        /// to None. Callbacks from other phases are ignored.
        /// </summary>
        private void OnLandComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            if (airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.PatrollingLanding
                && airFormationUnits[unitIndexFromUnitGUID].CurrentStatus != PresentationAirUnit.Status.AirStrikeLanding)
            {
                return;
            }

            PostAudioEvent(unitIndexFromUnitGUID);
            pawn.SetVisualStatus(PresentationVisualStatus.Hidden, false);
            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Plays the sound for the unit's current status, so the status must be set before calling.
        /// Statuses without a case throw, and the nuclear statuses play nothing.
        /// </summary>
        private void PostAudioEvent(int unitIndex)
        {
            PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
            PresentationPawn mainPawn = presentationAirUnit.MainPawn;
            if (presentationAirUnit.SoundPackDefinition == null)
            {
                Diagnostics.LogWarning(string.Format("AirFormation SoundPackDefinition not defined for {0}", mainPawn));
                return;
            }

            AudioEventHandle audioEventHandle = null;
            PresentationAirUnit.Status currentStatus = presentationAirUnit.CurrentStatus;
            switch (currentStatus)
            {
                case PresentationAirUnit.Status.PatrollingTakeOff:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.PatrolTakeOffEventReference.Value;
                    break;
                case PresentationAirUnit.Status.PatrollingLanding:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.PatrolLandingEventReference.Value;
                    break;
                case PresentationAirUnit.Status.PatrollingLiftOff:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.ExtractionEventReference.Value;
                    break;
                case PresentationAirUnit.Status.PatrollingEnterLoop:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.PatrolEnterLoopEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeCrashing:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.FallEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeCrashed:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.DestructionEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeDefense:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.DiveEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeJoinPath:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.ApparitionEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeTakeOff:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.AttackerTakeOffEventReference.Value;
                    break;
                case PresentationAirUnit.Status.AirStrikeLanding:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.AttackerLandingEventReference.Value;
                    break;
                case PresentationAirUnit.Status.MissileStrikeTakeOff:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.AttackerTakeOffEventReference.Value;
                    break;
                case PresentationAirUnit.Status.MissileStrikeDropping:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.FallEventReference.Value;
                    break;
                case PresentationAirUnit.Status.MissileStrikeExplosed:
                    audioEventHandle = presentationAirUnit.SoundPackDefinition.DestructionEventReference.Value;
                    break;
                case PresentationAirUnit.Status.NuclearStrikePreparation:
                case PresentationAirUnit.Status.NuclearStrikeCancel:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A null handle, whether from the sound pack or the nuclear cases, only logs a
            // warning.
            if (audioEventHandle == null)
            {
                Diagnostics.LogWarning(string.Format("AirFormation AudioEvent not defined with status {0} for {1} ", currentStatus, mainPawn));
                return;
            }

            audioService.PostEvent(audioEventHandle, mainPawn.MainSubPawn.AudioEmitter.AudioEntityGUID);
        }
    }
}
