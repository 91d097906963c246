/*
 * Drives the on-map flight animations of one squadron's air units: patrol loops around its
 * territory, strike take-offs, bombing runs, landings, missile and nuclear launches, crashes and
 * defensive dives. Each path builder fills a shared point list, smooths it, hands it to the unit's
 * main pawn with DoMoveAlongPoints and names a completion callback. That callback finds the unit
 * again by GUID, checks that its status is still the one the path set, then chains the next leg or
 * hides the pawn. Each unit's status drives both this state machine and PostAudioEvent, so it must
 * be set before the sound is posted.
 */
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
/// Holds the presentation air units of one squadron and the status and geometry they share. Public
/// methods start or query phases. Private methods and the On...Complete callbacks chain each unit's
/// movements.
/// </summary>
public class PresentationAirFormation {
    /// <summary>
    /// Key passed to GetSquadron by every path builder that starts at or returns to the squadron's
    /// tile. Only StartLanding handles the squadron being missing.
    /// </summary>
    public Cyrotor.Mercury.Simulation.SimulationEntityGUID SquadronGuid;
        /// <summary>
        /// Formation-wide phase, separate from each unit's PresentationAirUnit.Status. The
        /// IsFinishing..., IsReturningAirStrike and IsInDefenderRange queries return false unless
        /// it is Striking.
        /// </summary>
        public Status CurrentStatus
        {
            get { return currentStatus; }
            set { currentStatus = value; }
        }
        /// <summary>
        /// Hexagon direction that take-off and landing runs follow from the squadron's tile.
        /// StartMissileStrikePath uses its opposite to place the missile's approach. It is turned
        /// into an XZ vector with ToVector2 and normalised before use.
        /// </summary>
        public Cyrotor.Hexagon.Direction MainDirection;
        
        // Fields
        private static readonly int MissileSmokeEventHashName = Animator.StringToHash("Event_00");
        /// <summary>
        /// Animator hashes of the free-event names started and stopped on a missile's main
        /// sub-pawn. StartMissileStrikeTakeOff starts smoke and take-off, and
        /// StartMissileStrikePath starts smoke and fall-out. Each start has a matching stop in the
        /// completion callback.
        /// </summary>
        private static readonly int MissileTakeOffEventHashName = Animator.StringToHash("Event_01");
        private static readonly int MissileFalloutEventHashName = Animator.StringToHash("Event_02");

        /// <summary>
        /// Centre of the patrol loop: the territory's visual centre as given by ToVector3.
        /// ClockWiseCompare also sorts around this point.
        /// </summary>
        private Vector3 patrollingCenter;
        /// <summary>
        /// Offset from the non-cyclic to the cyclic conversion of the same visual centre.
        /// StartPatrolling adds it to the squadron's world position, so the take-off starts in the
        /// same world copy as the loop.
        /// </summary>
        private Vector3 patrollingCenterDelta;
        /// <summary>
        /// Tile index of the current strike target. JoinAirStrikePath, StartMissileStrikePath and
        /// StartNuclearStrikeTakeOff write it; bomb aiming and missile placement read it.
        /// </summary>
        private int targetTile;
        /// <summary>
        /// Point AirStrikeHeight above the bombing target, set by JoinAirStrikePath.
        /// IsInDefenderRange measures flat distance to it.
        /// </summary>
        private Vector3 targetPosition;
        private Status currentStatus;
        /// <summary>
        /// Count of take-offs started since the last reset; each take-off waits delayCounter *
        /// AirTakeOffDelay. With a delay of 0.5 the third unit waits 1.0. It is reset in
        /// LaunchPatrolRide, RefreshAirUnits and the attacker branch of PrepareForAirStrike.
        /// </summary>
        private int delayCounter;
        private IAudioService audioService;
        /// <summary>
        /// Closed, smoothed patrol loop: the sorted neighbour points with the first repeated at the
        /// end. LaunchPatrolRide rebuilds it, and the patrol path builders read it.
        /// </summary>
        private List<Vector3> patrollingPoints = new List<Vector3>();
        /// <summary>
        /// Scratch list of raised neighbour points, used only while LaunchPatrolRide builds the
        /// loop.
        /// </summary>
        private List<Vector3> sortedTerritoryCenters = new List<Vector3>();
        /// <summary>
        /// Smoothed in-path from out of sight to the strike point, shared by all units. Each unit
        /// adds its own formation offset.
        /// </summary>
        private List<Vector3> strikeBeginPathPoints = new List<Vector3>();
        /// <summary>
        /// Out-path from the strike point back out of sight, left unsmoothed here.
        /// OnJoinPathComplete offsets and smooths a copy per unit.
        /// </summary>
        private List<Vector3> strikeEndPathPoints = new List<Vector3>();
        /// <summary>
        /// Units owned by this formation, in creation order. The unitIndex arguments used
        /// throughout are indices into this list, so removing an entry shifts later indices. GUID
        /// lookups go through GetUnitIndexFromUnitGUID.
        /// </summary>
        private List<PresentationAirUnit> airFormationUnits = new List<PresentationAirUnit>();
        /// <summary>
        /// Scratch point list shared by every path builder; each builder clears it before filling
        /// it.
        /// </summary>
        private List<Vector3> workingPoints = new List<Vector3>();
        
        /// <summary>
        /// Stores the squadron key and fetches the audio service once. No units exist until an
        /// Initialize, Restore or refresh method creates them.
        /// </summary>
        public PresentationAirFormation(Cyrotor.Mercury.Simulation.SimulationEntityGUID squadronGuid)
        {
            SquadronGuid = squadronGuid;
            audioService = Services.GetService<IAudioService>();
        }

        /// <summary>
        /// Formation-level phase. Only Patrolling and Striking are assigned in this class; a new
        /// formation starts at None, the default.
        /// </summary>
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
        /// Builds the patrol loop around the squadron's territory and starts the units that should
        /// be flying it. Each non-edge neighbouring territory gives one loop point: its visual
        /// centre, pulled toward the home centre, snapped to a hex tile centre and raised to patrol
        /// height. The points are then sorted around the centre, closed, moved into the squadron's
        /// world copy and smoothed with Catmull-Rom.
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
            patrollingCenterDelta = patrollingCenter - territoryInfo.VisualCenter.ToVector3NoCyclicity(false);
            int adjacentCount = territoryInfo.AdjacentTerritoryIndexes.Length;
            for (int i = 0; i < adjacentCount; i++)
            {
                int adjacentTerritoryIndex = territoryInfo.AdjacentTerritoryIndexes[i];
                ref TerritoryInfo adjacentTerritoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[adjacentTerritoryIndex];
                // Edge-of-the-world territories add no loop point, so the loop has one point per
                // remaining neighbour.
                if (adjacentTerritoryInfo.IsEdgeOfTheWorld)
                {
                    continue;
                }

                Vector3 neighbourPosition = adjacentTerritoryInfo.VisualCenter.ToVector3(false);
                // Of the two copies of the neighbour's centre, keep the one whose x is nearer the
                // home centre. A neighbour across the horizontal wrap is then taken from the near
                // side.
                Vector3 neighbourSamePatchPosition = adjacentTerritoryInfo.VisualCenter.ToVector3SamePatch(territoryInfo.VisualCenter, false);
                if (Mathf.Abs(patrollingCenter.x - neighbourPosition.x) > Mathf.Abs(patrollingCenter.x - neighbourSamePatchPosition.x))
                {
                    neighbourPosition = neighbourSamePatchPosition;
                }

                Vector3 toCenter = patrollingCenter - neighbourPosition;
                // Pull the point toward the centre by AirPatrollingInwardRatio. With a ratio of
                // 0.25, a neighbour 40 units away ends up 30 units away.
                neighbourPosition += toCenter * Presentation.PresentationChoreographyController.AirPatrollingInwardRatio;
                // Snap the pulled point to the centre of the hex tile under it. The near-copy
                // choice is then redone, since the tile's cyclic position can fall in the far copy
                // again.
                OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(neighbourPosition.ToXZVector2());
                WorldPosition worldPosition = new WorldPosition(offsetCoords);
                neighbourPosition = worldPosition.ToVector3(true);
                neighbourSamePatchPosition = worldPosition.ToVector3SamePatch(territoryInfo.VisualCenter, false);
                if (Mathf.Abs(patrollingCenter.x - neighbourPosition.x) > Mathf.Abs(patrollingCenter.x - neighbourSamePatchPosition.x))
                {
                    neighbourPosition = neighbourSamePatchPosition;
                }

                // Every loop point is raised by the same patrol height.
                sortedTerritoryCenters.Add(neighbourPosition + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight);
            }

            // Sort around patrollingCenter, so consecutive points run round the territory rather
            // than in adjacency order.
            sortedTerritoryCenters.Sort(new Comparison<Vector3>(ClockWiseCompare));
            patrollingPoints.AddRange(sortedTerritoryCenters);
            // Repeat the first point to close the loop. StartPatrolling treats the last point as
            // the closing one and uses Count - 1 as its loop length.
            patrollingPoints.Add(patrollingPoints[0]);
            Vector3 position = presentationSquadron.Transform.position;
            // Move all points into the squadron transform's world copy before smoothing, so the
            // curve is built from points on one side of the wrap.
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(position, patrollingPoints);
            Presentation.PresentationChoreographyController.SmoothCurveCatmullRom(patrollingPoints, 10);
            // Reset the stagger so the units started below take off one after another, beginning
            // at zero delay.
            delayCounter = 0;
            int airUnitCount = airFormationUnits.Count;
            for (int j = 0; j < airUnitCount; j++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[j];
                if (presentationAirUnit == null)
                {
                    continue;
                }

                // Find the squadron unit record for this presentation unit by scanning the
                // squadron's filled slots for a matching GUID.
                int squadronUnitIndex = -1;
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

                // Only a unit whose simulation state is Patrolling and whose status is None is
                // sent out. Units already flying keep their current path.
                if (squadronUnitIndex != -1
                    && Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex].UnitState == SquadronState.Patrolling
                    && airFormationUnits[j].CurrentStatus == PresentationAirUnit.Status.None)
                {
                    StartPatrolling(j);
                }
            }
        }
        
        /// <summary>
        /// Comparison that sorts loop points around patrollingCenter in the XZ plane. Points left
        /// of the centre in x come before those at or right of it. Within a half, the sign of the
        /// 2D cross product of the two offsets decides, and points in the same direction go nearer
        /// first. Example with the centre at the origin: a = (1,0,1) and b = (1,0,-1) give 1*(-1) -
        /// 1*1 = -2, so it returns 1 and b sorts before a.
        /// </summary>
        private int ClockWiseCompare(UnityEngine.Vector3 a, UnityEngine.Vector3 b)
        {
            Vector3 center = patrollingCenter;
            if (a.x - center.x >= 0f && b.x - center.x < 0f)
            {
                return 1;
            }

            if (a.x - center.x < 0f && b.x - center.x >= 0f)
            {
                return -1;
            }

            // Both points lie on the line x = centre. If either is at or above the centre in z,
            // the higher z sorts later; if both are below, the lower z sorts later.
            if (a.x - center.x == 0f && b.x - center.x == 0f)
            {
                if (a.z - center.z >= 0f || b.z - center.z >= 0f)
                {
                    return a.z > b.z ? 1 : -1;
                }

                return b.z > a.z ? 1 : -1;
            }

            float crossProduct = (a.x - center.x) * (b.z - center.z) - (b.x - center.x) * (a.z - center.z);
            if (crossProduct < 0f)
            {
                return 1;
            }

            if (crossProduct > 0f)
            {
                return -1;
            }

            // Same direction from the centre: the farther point sorts later.
            float aSqrDistance = (a.x - center.x) * (a.x - center.x) + (a.z - center.z) * (a.z - center.z);
            float bSqrDistance = (b.x - center.x) * (b.x - center.x) + (b.z - center.z) * (b.z - center.z);
            return aSqrDistance > bSqrDistance ? 1 : -1;
        }
        
        /// <summary>
        /// Sends one unit from the squadron's tile onto the patrol loop. It runs along
        /// MainDirection for the take-off length, then climbs to patrol height while continuing
        /// out. It bends toward the side the loop entry lies on and joins the loop beside the point
        /// two before the entry. It then follows the loop to its closing point, after which
        /// OnLoopComplete keeps it circling.
        /// </summary>
        private void StartPatrolling(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingTakeOff;
            PresentationPawn presentationPawn = airFormationUnits[unitIndex].MainPawn;
            presentationPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            int airUnitCount = airFormationUnits.Count;
            int loopPointCount = patrollingPoints.Count - 1;
            // Spread entry points evenly. With 41 loop points (40 distinct) and 3 units the
            // spacing is 40 / 3 = 13, so units 0, 1 and 2 enter at 0, 13 and 26. For entry 0, the
            // two points before it wrap to 39 and 38.
            int entryIndex = unitIndex * (loopPointCount / airUnitCount) % loopPointCount;
            int beforeEntryIndex = (entryIndex - 1 + loopPointCount) % loopPointCount;
            int twoBeforeEntryIndex = (entryIndex - 2 + loopPointCount) % loopPointCount;
            // Flattened heading of the loop at the entry, used below to set the join point off to
            // the side of the loop.
            Vector3 loopDirection = PawnHelper.Flatten(patrollingPoints[entryIndex] - patrollingPoints[beforeEntryIndex]);
            loopDirection.Normalize();
            Vector2 mainDirection2D = MainDirection.ToVector2();
            Vector3 direction = new Vector3(mainDirection2D.x, 0f, mainDirection2D.y);
            direction = Vector3.Normalize(direction);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            // Shift into the loop's world copy; see patrollingCenterDelta.
            position += patrollingCenterDelta;
            workingPoints.Add(position);
            Vector3 toEntry = PawnHelper.Flatten(patrollingPoints[entryIndex] - position);
            toEntry.Normalize();
            position += direction * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
            workingPoints.Add(position);
            // The sign of this cross product's y tells which side of the take-off heading the
            // entry lies on. The next point is pushed AirCurveSidePower toward that side. Example:
            // heading +x with the entry at +z gives y = -1, and the point moves by
            // +AirCurveSidePower in z.
            Vector3 entrySide = Vector3.Cross(direction, toEntry);
            direction = Vector3.Cross(direction, Vector3.up);
            position -= direction * Presentation.PresentationChoreographyController.AirCurveSidePower * Mathf.Sign(entrySide.y);
            workingPoints.Add(position);
            // Side vector of the loop heading. The join point beside twoBeforeEntry sits
            // AirCurveSidePower off the loop, so the unit curves in.
            direction = Vector3.Cross(loopDirection, Vector3.up);
            position = patrollingPoints[twoBeforeEntryIndex];
            position += direction * Presentation.PresentationChoreographyController.AirCurveSidePower;
            workingPoints.Add(position);
            workingPoints.Add(patrollingPoints[twoBeforeEntryIndex]);
            workingPoints.Add(patrollingPoints[beforeEntryIndex]);
            workingPoints.Add(patrollingPoints[entryIndex]);
            Vector3 squadronPosition = presentationSquadron.Transform.position;
            // Only the approach is unified and smoothed here. The loop points appended below were
            // already smoothed and put in the squadron's world copy by LaunchPatrolRide.
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(squadronPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            // Place the pawn at the path start, facing its first segment.
            presentationPawn.Transform.position = workingPoints[0];
            presentationPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            // Append the rest of the loop. GetRange(entry + 1, loopPointCount - entry) covers
            // indices entry + 1 through loopPointCount, up to the closing point; for entry 26 of
            // 40 that is 27..40.
            workingPoints.AddRange(patrollingPoints.GetRange(entryIndex + 1, loopPointCount - entryIndex));
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolTakeOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // Stagger: each take-off started since the last reset waits one more AirTakeOffDelay.
            moveAlongPoints.ForceDelay = delayCounter * Presentation.PresentationChoreographyController.AirTakeOffDelay;
            presentationPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLoopComplete));
            delayCounter++;
            // The status is PatrollingTakeOff here, so the patrol take-off sound plays.
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Chains patrol legs. When a take-off, loop entry or lap finishes, the unit flies the
        /// whole loop again with this same callback, so it circles until another method sets an
        /// exit, landing or lift-off status. Those statuses end the chain without action; any other
        /// status throws.
        /// </summary>
        private void OnLoopComplete(PresentationPawn pawn)
        {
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
                    // Full loop from its first point. The closing point repeats the first, so
                    // consecutive laps meet.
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
        /// Flies a patrolling unit from wherever it is back to the squadron's tile. It goes a
        /// little ahead along its flat heading, then swings wide by an amount that grows the more
        /// it faces away from home. It reaches an approach point beside the take-off point at
        /// patrol height, then descends through the take-off point to the squadron. OnLandComplete
        /// hides it at the end.
        /// </summary>
        private void StopPatrolling(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingLanding;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            workingPoints.Clear();
            Vector3 forward = PawnHelper.Flatten(mainPawn.Transform.forward);
            forward = Vector3.Normalize(forward);
            Vector3 position = mainPawn.Transform.position;
            Vector3 pathPoint = position;
            workingPoints.Add(pathPoint);
            // Short straight lead along the current heading, so the turn starts from the pawn's
            // actual direction.
            pathPoint += forward * Presentation.PresentationChoreographyController.AirCurveForwardPower;
            workingPoints.Add(pathPoint);
            Vector2 mainDirection2D = MainDirection.ToVector2();
            Vector3 direction = new Vector3(mainDirection2D.x, 0f, mainDirection2D.y);
            direction = Vector3.Normalize(direction);
            Vector3 squadronPosition = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).WorldPosition.ToVector3(true);
            // The take-off point comes from the squadron's own position before that position is
            // unified; the whole list is unified later.
            Vector3 takeOffPoint = squadronPosition + direction * Presentation.PresentationChoreographyController.AirTakeOffLength;
            // Bring the squadron position into the pawn's world copy before taking the homeward
            // direction from it.
            Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref squadronPosition);
            direction = Vector3.Normalize(PawnHelper.Flatten(squadronPosition - position));
            // Homeward direction rotated 90 degrees about up.
            Vector3 sideDirection = Quaternion.AngleAxis(90f, Vector3.up) * direction;
            Vector3 approachPoint = takeOffPoint + sideDirection * Presentation.PresentationChoreographyController.AirTakeOffLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
            float facingHomeDot = Vector3.Dot(direction, forward);
            // The bulge grows with how far the pawn faces away from home. A dot of 1 gives 0, a
            // dot of 0 gives half of AirCurveSidePower and a dot of -1 gives all of it, so a unit
            // flying away swings wider before turning back.
            float sideBulge = (1f - facingHomeDot) * Presentation.PresentationChoreographyController.AirCurveSidePower / 2f;
            pathPoint += sideDirection * sideBulge;
            workingPoints.Add(pathPoint);
            pathPoint = approachPoint + sideDirection * sideBulge;
            workingPoints.Add(pathPoint);
            workingPoints.Add(approachPoint);
            workingPoints.Add(takeOffPoint);
            workingPoints.Add(squadronPosition);
            Vector3 transformPosition = mainPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(transformPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLandingMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // No sound is posted here; OnLandComplete posts the landing sound.
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLandComplete));
        }
        
        /// <summary>
        /// Takes a unit off its patrol and flies it straight ahead and up to out-of-sight height.
        /// OnLiftOffComplete then hides it and resets its status to None. PrepareForAirStrike uses
        /// this for units that are already in the air.
        /// </summary>
        private void StartAirPatrolLiftOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingLiftOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            Vector3 forward = mainPawn.Transform.forward;
            // Drop the vertical part of forward, so the climb follows the ground direction.
            Vector3 flatForward = new Vector3(forward.x, 0f, forward.z);
            flatForward = Vector3.Normalize(flatForward);
            Vector3 position = mainPawn.Transform.position;
            workingPoints.Add(position);
            position += flatForward * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + flatForward * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 pawnPosition = mainPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(pawnPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLiftOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLiftOffComplete));
            // PatrollingLiftOff maps to the extraction sound.
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Ends a lift-off: the pawn is hidden first, then, if the unit is still listed, its status
        /// becomes None so it can be started again.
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
        /// Brings a unit back onto the patrol loop from out of sight. It appears above and behind
        /// the entry point and descends along the loop's heading to the entry. It then follows the
        /// loop to its end, with OnLoopComplete chained.
        /// </summary>
        private void JoinAirPatrolLoop(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.PatrollingEnterLoop;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            // Uses the full point count, unlike StartPatrolling. With 41 points and 3 units the
            // spacing is 41 / 3 = 13, so the entries are 0, 13 and 26.
            int loopPointCount = patrollingPoints.Count;
            int airUnitCount = airFormationUnits.Count;
            int entryIndex = unitIndex * (loopPointCount / airUnitCount) % loopPointCount;
            // Entry 0 has no previous point, so the heading uses the next point instead.
            Vector3 loopDirection = entryIndex == 0 ? patrollingPoints[entryIndex + 1] - patrollingPoints[entryIndex] : patrollingPoints[entryIndex] - patrollingPoints[entryIndex - 1];
            loopDirection = Vector3.Normalize(loopDirection);
            Vector3 position = patrollingPoints[entryIndex];
            Vector3 approachPoint = position - loopDirection * Presentation.PresentationChoreographyController.AirTakeOffLength;
            Vector3 outOfSightPoint = approachPoint - loopDirection * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(outOfSightPoint);
            workingPoints.Add(approachPoint);
            workingPoints.Add(position);
            Vector3 squadronPosition = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(squadronPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            // Append the loop from the entry through its last index, via GetRange(entry, Count -
            // entry).
            workingPoints.AddRange(patrollingPoints.GetRange(entryIndex, loopPointCount - entryIndex));
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLoopMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLoopComplete));
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Applies a change in one unit's simulation state. For a listed unit, Idle sends it home,
        /// Patrolling starts a take-off onto the loop, and other states do nothing. An unlisted
        /// unit is first created, together with any other missing units from the squadron's slots.
        /// It is then looked up again and started only if Patrolling.
        /// </summary>
        private void RefreshPatrolRide(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID, Cyrotor.Mercury.Simulation.SquadronState squadronState)
        {
            int unitIndex = GetUnitIndexFromUnitGUID(simulationEntityGUID);
            if (unitIndex != -1)
            {
                if (squadronState == SquadronState.Idle)
                {
                    StopPatrolling(unitIndex);
                    return;
                }

                if (squadronState == SquadronState.Patrolling)
                {
                    StartPatrolling(unitIndex);
                }
            }
            else
            {
                CreatePresentationAirFormationUnits();
                unitIndex = GetUnitIndexFromUnitGUID(simulationEntityGUID);
                if (squadronState == SquadronState.Patrolling)
                {
                    StartPatrolling(unitIndex);
                }
            }
        }
        
        /// <summary>
        /// Marks the formation as striking and makes sure each filled squadron slot has a unit; it
        /// starts no movement itself.
        /// </summary>
        public void InitializePresentationAirStrikeFormation()
        {
            currentStatus = Status.Striking;
            CreatePresentationAirFormationUnits();
        }
        
        /// <summary>
        /// True while any unit is still on the defensive dive started by StartDefensePath.
        /// </summary>
        public bool IsFinishingDefense()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
            {
                if (airFormationUnits[i].CurrentStatus == PresentationAirUnit.Status.AirStrikeDefense)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True while any unit is still on the crash path started by StartCrashPath.
        /// </summary>
        public bool IsFinishingDogfight()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
            {
                if (airFormationUnits[i].CurrentStatus == PresentationAirUnit.Status.AirStrikeCrashing)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True while any unit is flying the bombing in-path or out-path, or a missile is still
        /// falling.
        /// </summary>
        public bool IsFinishingAirStrike()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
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
        /// True while any unit is in a status other than None or crashed. Units hidden after the
        /// out-path still count.
        /// </summary>
        public bool IsReturningAirStrike()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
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
        /// True when any unit's pawn is within AirStrikeDefenderRange of targetPosition. Distance
        /// is measured flat in XZ after moving the pawn position into the target's world copy.
        /// </summary>
        public bool IsInDefenderRange()
        {
            if (currentStatus != Status.Striking)
            {
                return false;
            }

            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
            {
                PresentationPawn mainPawn = airFormationUnits[i].MainPawn;
                Vector3 position = targetPosition;
                Vector3 pawnPosition = ((Component)mainPawn).transform.position;
                // Only the pawn position is shifted; targetPosition keeps its own copy.
                Presentation.PresentationWorldController.UnifyPositionCyclicity(targetPosition, ref pawnPosition);
                Vector2 targetPosition2D = position.ToXZVector2();
                if (Vector2.Distance(pawnPosition.ToXZVector2(), targetPosition2D) < Presentation.PresentationChoreographyController.AirStrikeDefenderRange)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Drops one projectile per eligible unit at the target and schedules the matching hit
        /// report. A unit is eligible if its definition's ability flag at index 1 is set, it is not
        /// crashing or crashed, and its main sub-pawn has a second projectile.
        /// </summary>
        public void LaunchBomb()
        {
            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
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
                // Aim at the target tile plus three quarters of the unit's formation offset, so
                // the bombs land in the formation's pattern but closer together.
                Vector3 airStrikeFormationOffset = new WorldPosition(targetTile).ToVector3NoCyclicity(true) + presentationAirUnit.AirStrikeFormationOffset * 0.75f;
                Vector3 aimPoint = airStrikeFormationOffset;
                Presentation.PresentationWorldController.UnifyPositionCyclicity(position, ref aimPoint);
                float speed = secondProjectile.Speed;
                // Flight time is straight-line distance over projectile speed: 30 units at speed
                // 15 gives 2.
                float flightDuration = (position - aimPoint).magnitude / speed;
                OffsetCoords tileCoords = TerrainHexagonMath.PlanePositionToOffsetHex(airStrikeFormationOffset.ToXZVector2());
                float shoreElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(TerrainHexagonMath.ShoreElevationStep);
                // The impact material is water if the aim tile is below shore elevation or is a
                // lake, otherwise ground. LaunchProjectile receives that material's hash code.
                bool isBelowShore = Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(tileCoords) < shoreElevation;
                bool isLake = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider.IsLake(tileCoords);
                int tileIndex = isBelowShore || isLake ? ProjectileAsset.WaterMaterial.GetHashCode() : ProjectileAsset.GroundMaterial.GetHashCode();
                PresentationProjectileManager.Instance.LaunchProjectile(secondProjectile, position, forward, up, aimPoint, flightDuration, tileIndex, PresentationProjectileManager.ProjectileTrajectory.Ballistics);
                PresentationAirStrike presentationAirStrike = Presentation.PresentationAirStrikeReportController.GetAirStrikeFromAttackerUnit(presentationAirUnit);
                // The hit is scheduled after the same flight duration the projectile was given.
                Presentation.PresentationAirStrikeReportController.ScheduleAirStrikeHit(presentationAirStrike, flightDuration);
            }
        }
        
        /// <summary>
        /// Sends every unit that is not crashing or crashed back to the squadron through
        /// StartLanding.
        /// </summary>
        public void LandAfterAirStrike()
        {
            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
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
        /// Builds the bombing run over targetTile along direction and starts every unit on it. The
        /// in-path descends from out of sight through an approach point and the bombing start to a
        /// point AirStrikeHeight above the tile. The out-path continues past that point through the
        /// bombing end and an exit point, then climbs out of sight. Both paths are unified to the
        /// target tile's world copy.
        /// </summary>
        public void JoinAirStrikePath(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            WorldPosition worldPosition = new WorldPosition(targetTile);
            Vector3 strikePoint = worldPosition.ToVector3(true) + Vector3.up * Presentation.PresentationChoreographyController.AirStrikeHeight;
            targetPosition = strikePoint;
            Vector3 strikeDirection = new Vector3(direction.ToVector2().x, 0f, direction.ToVector2().y);
            strikeDirection.Normalize();
            Vector3 bombingStartPoint = strikePoint - strikeDirection * Presentation.PresentationChoreographyController.AirStrikeLengthBeforeBombing;
            Vector3 approachPoint = bombingStartPoint - strikeDirection * Presentation.PresentationChoreographyController.AirTakeOffLength;
            Vector3 outOfSightPoint = approachPoint - strikeDirection * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            strikeBeginPathPoints.Clear();
            strikeBeginPathPoints.Add(outOfSightPoint);
            strikeBeginPathPoints.Add(approachPoint);
            strikeBeginPathPoints.Add(bombingStartPoint);
            strikeBeginPathPoints.Add(strikePoint);
            Vector3 targetTilePosition = worldPosition.ToVector3(true);
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(targetTilePosition, strikeBeginPathPoints);
            // Only the in-path is smoothed here. The out-path is smoothed per unit after its
            // offset is added.
            Presentation.PresentationChoreographyController.SmoothCurve(strikeBeginPathPoints, -1f);
            Vector3 bombingEndPoint = strikePoint + strikeDirection * Presentation.PresentationChoreographyController.AirStrikeLengthAfterBombing;
            Vector3 exitPoint = bombingEndPoint + strikeDirection * Presentation.PresentationChoreographyController.AirTakeOffLength;
            outOfSightPoint = exitPoint + strikeDirection * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            strikeEndPathPoints.Clear();
            strikeEndPathPoints.Add(strikePoint);
            strikeEndPathPoints.Add(bombingEndPoint);
            strikeEndPathPoints.Add(exitPoint);
            strikeEndPathPoints.Add(outOfSightPoint);
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(targetTilePosition, strikeEndPathPoints);
            int count = airFormationUnits.Count;
            // The formation layout is chosen by unit count: with 3 units AirStrikeFormations[2] is
            // used, and unit i takes dummy i. The list needs at least as many entries as there are
            // units, and each layout at least as many dummies.
            Cyrotor.Mercury.Data.PresentationFormationDefinition presentationFormationDefinition = Presentation.PresentationChoreographyController.AirStrikeFormations[count - 1];
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
                if (presentationAirUnit == null)
                {
                    continue;
                }

                // Dummy position scaled by AirStrikeFormationMultiplier. It is a local offset,
                // later turned into world space by the pawn's facing.
                Vector3 position = presentationFormationDefinition.Dummies[unitIndex].Position * Presentation.PresentationChoreographyController.AirStrikeFormationMultiplier;
                presentationAirUnit.AirStrikeFormationOffset = position;
                StartJoiningPath(unitIndex);
            }
        }
        
        /// <summary>
        /// Adds a unit for an air-strike report entity, spawned at the reported world position,
        /// unless a unit with the same GUID already exists.
        /// </summary>
        public void AddAirStrikeEntity(Cyrotor.Mercury.Interop.AirStrikeReportEntityInfo airStrikeReportEntityInfo)
        {
            WorldPosition worldPosition = airStrikeReportEntityInfo.WorldPosition;
            int squadronUnitPoolIndex = airStrikeReportEntityInfo.SquadronUnitPoolIndex;
            SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitPoolIndex];
            int existingUnitIndex = -1;
            int airUnitCount = airFormationUnits.Count;
            for (int i = 0; i < airUnitCount; i++)
            {
                if ((SimulationEntityGUID)airFormationUnits[i].SimulationEntityGuid == airStrikeReportEntityInfo.EntityGuid)
                {
                    existingUnitIndex = i;
                    break;
                }
            }

            if (existingUnitIndex == -1)
            {
                CreateAirFormationUnit(squadronUnitInfo, worldPosition);
            }
        }
        
        /// <summary>
        /// Sends a shot-down unit on a straight path ahead that ends at the tile under the crash
        /// point. The damaged free event runs until OnCrashComplete. The status AirStrikeCrashing
        /// is what IsFinishingDogfight watches, and it keeps the unit out of LaunchBomb and
        /// LandAfterAirStrike.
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
            Vector3 forwardPoint = position + forward * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(forwardPoint);
            Vector3 crashPoint = forwardPoint + forward * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength;
            OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(crashPoint.ToXZVector2());
            // Snap the end point to the world position of the tile it falls in.
            crashPoint = new WorldPosition(offsetCoords).ToVector3(true);
            workingPoints.Add(crashPoint);
            Vector3 pawnPosition = ((Component)pawn).transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(pawnPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            // Default movement type, where the other paths read one from the choreography
            // controller.
            UnitMovementType unitMovementType = default(UnitMovementType);
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnCrashComplete));
            // AirStrikeCrashing maps to the fall sound.
            PostAudioEvent(unitIndexFromUnitGUID);
            pawn.MainSubPawn.StartFreeEvent(PresentationUnit.DamagedFreeEventNameHash);
        }
        
        /// <summary>
        /// Flies a defending unit along a path supplied by the caller. The path needs at least two
        /// points, because the start orientation uses the first two. The status AirStrikeDefense
        /// keeps IsFinishingDefense true until OnAttackPathComplete hides the unit.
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
            // The points are copied into the scratch list, so the caller's list is not changed by
            // later clears.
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
            // AirStrikeDefense maps to the dive sound.
            PostAudioEvent(unitIndexFromUnitGUID);
        }
        
        /// <summary>
        /// Attacker take-off from the squadron's tile. The unit runs along MainDirection for the
        /// take-off length, then goes ahead and up to out-of-sight height, staggered by
        /// delayCounter. OnAirStrikeTakeOffComplete then hides it and resets its status to None.
        /// </summary>
        private void StartAirStrikeTakeOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.AirStrikeTakeOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            workingPoints.Clear();
            Vector2 mainDirection2D = MainDirection.ToVector2();
            Vector3 direction = new Vector3(mainDirection2D.x, 0f, mainDirection2D.y);
            direction = Vector3.Normalize(direction);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            workingPoints.Add(position);
            position += direction * Presentation.PresentationChoreographyController.AirTakeOffLength;
            workingPoints.Add(position);
            position = position + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 squadronPosition = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(squadronPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            // Reuses the patrol lift-off movement type.
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLiftOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            moveAlongPoints.ForceDelay = delayCounter * Presentation.PresentationChoreographyController.AirTakeOffDelay;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnAirStrikeTakeOffComplete));
            delayCounter++;
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Hides the pawn at the end of the strike take-off and, if the unit is still listed, marks
        /// it None.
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
        /// Makes a unit reappear out of sight and fly the shared in-path, shifted by its formation
        /// offset. The pawn is first turned along the in-path, so TransformDirection expresses the
        /// offset relative to the flight direction. For example, an offset of (2, 0, 0) becomes 2
        /// units to the pawn's right of the shared path.
        /// </summary>
        private void StartJoiningPath(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.AirStrikeJoinPath;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            Vector3 inPathDirection = strikeBeginPathPoints[strikeBeginPathPoints.Count - 1] - strikeBeginPathPoints[0];
            inPathDirection.Normalize();
            mainPawn.Transform.forward = inPathDirection;
            mainPawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            Vector3 formationOffset = mainPawn.Transform.TransformDirection(airFormationUnits[unitIndex].AirStrikeFormationOffset);
            workingPoints.Clear();
            int count = strikeBeginPathPoints.Count;
            for (int i = 0; i < count; i++)
            {
                Vector3 pathPoint = strikeBeginPathPoints[i] + formationOffset;
                workingPoints.Add(pathPoint);
            }

            // The pawn is then placed on the first offset point, facing the second.
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirStrikeMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // OnJoinPathComplete starts the out-path when this move ends.
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnJoinPathComplete));
            // AirStrikeJoinPath maps to the apparition sound.
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// At the end of a unit's in-path, drops the bombs under the condition below, then flies
        /// this unit's own out-path. It is ignored unless the unit is still on the in-path.
        /// </summary>
        private void OnJoinPathComplete(PresentationPawn pawn)
        {
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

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
            // The offset is recomputed from the pawn's facing at the strike point.
            Vector3 formationOffset = pawn.Transform.TransformDirection(airFormationUnits[unitIndexFromUnitGUID].AirStrikeFormationOffset);
            workingPoints.Clear();
            int count = strikeEndPathPoints.Count;
            for (int i = 0; i < count; i++)
            {
                Vector3 pathPoint = strikeEndPathPoints[i] + formationOffset;
                if (i == count - 1)
                {
                    // Push the last point further out along the offset, so the formation spreads
                    // as it leaves. An offset of (2, 0, 0) with AirStrikeEndSidePower 3 ends 2 + 6
                    // = 8 units sideways.
                    pathPoint += formationOffset * Presentation.PresentationChoreographyController.AirStrikeEndSidePower;
                }

                workingPoints.Add(pathPoint);
            }

            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirStrikeMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // OnExitPathComplete hides the unit when this move ends.
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnExitPathComplete));
        }
        
        /// <summary>
        /// Hides a unit that finished its out-path and marks it Hidden. IsFinishingAirStrike no
        /// longer counts it, but IsReturningAirStrike still does.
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
        /// Brings a strike unit back to the squadron. It appears out of sight beyond the take-off
        /// run and descends to half height at the midpoint, then through the take-off point onto
        /// the tile. The start point carries the formation offset twice (once through
        /// midDescentPoint) and the take-off point none, so the formation narrows as it lands.
        /// </summary>
        private void StartLanding(PresentationPawn pawn)
        {
            // The pawn is hidden before the lookup, so a unit no longer listed stays hidden.
            pawn.ForceVisualStatus(PresentationVisualStatus.Hidden);
            int unitIndexFromUnitGUID = GetUnitIndexFromUnitGUID(pawn.PresentationUnit.GUID);
            if (unitIndexFromUnitGUID == -1)
            {
                return;
            }

            airFormationUnits[unitIndexFromUnitGUID].CurrentStatus = PresentationAirUnit.Status.AirStrikeLanding;
            pawn.SetVisualStatus(PresentationVisualStatus.Standard, false);
            Vector3 formationOffset = pawn.Transform.TransformDirection(airFormationUnits[unitIndexFromUnitGUID].AirStrikeFormationOffset);
            workingPoints.Clear();
            Vector2 mainDirection2D = MainDirection.ToVector2();
            Vector3 direction = new Vector3(mainDirection2D.x, 0f, mainDirection2D.y);
            direction = Vector3.Normalize(direction);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            // With no squadron to land on, the landing finishes at once. The status is already
            // AirStrikeLanding, so OnLandComplete accepts it.
            if (presentationSquadron == null)
            {
                OnLandComplete(pawn);
                return;
            }

            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true);
            Vector3 takeOffPoint = position + direction * Presentation.PresentationChoreographyController.AirTakeOffLength;
            Vector3 midDescentPoint = takeOffPoint + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength * 0.5f + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight * 0.5f;
            midDescentPoint += formationOffset;
            Vector3 descentStartPoint = midDescentPoint + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength * 0.5f + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight * 0.5f;
            descentStartPoint += formationOffset;
            workingPoints.Add(descentStartPoint);
            workingPoints.Add(midDescentPoint);
            workingPoints.Add(takeOffPoint);
            workingPoints.Add(position);
            Vector3 squadronPosition = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(squadronPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            pawn.Transform.position = workingPoints[0];
            pawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.AirPatrolLandingMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, false, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            // No sound is posted here; OnLandComplete posts the landing sound.
            pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnLandComplete));
        }
        
        /// <summary>
        /// Ends a crash: marks the unit AirStrikeCrashed and keeps the pawn enabled but invisible.
        /// It stops the damaged event, switches off the alive free event and plays the destruction
        /// sound. It is ignored unless the unit is still crashing.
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
        /// Ends a defensive dive by hiding the unit. It is ignored unless the status is still
        /// AirStrikeDefense.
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
        /// Stores the target tile and drops a missile onto it for every non-null unit.
        /// </summary>
        public void StartMissileStrikePath(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                if (airFormationUnits[unitIndex] != null)
                {
                    StartMissileStrikePath(unitIndex);
                }
            }
        }
        
        /// <summary>
        /// Missile launch from under the squadron's tile. The path starts MissileSiloDepth below
        /// the tile and rises straight up by AirOutOfSightHeight. It then goes ahead along
        /// MainDirection while climbing the same height again. It starts after
        /// MissilePreTakeOffDuration with no per-unit stagger, and OnMissileStrikeTakeOffComplete
        /// hides it.
        /// </summary>
        private void StartMissileStrikeTakeOff(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.MissileStrikeTakeOff;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Standard);
            workingPoints.Clear();
            Vector2 mainDirection2D = MainDirection.ToVector2();
            Vector3 direction = new Vector3(mainDirection2D.x, 0f, mainDirection2D.y);
            direction = Vector3.Normalize(direction);
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            Vector3 position = presentationSquadron.WorldPosition.ToVector3(true) - Vector3.up * Presentation.PresentationChoreographyController.MissileSiloDepth;
            workingPoints.Add(position);
            position += Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            position = position + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(position);
            Vector3 squadronPosition = presentationSquadron.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(squadronPosition, workingPoints);
            Presentation.PresentationChoreographyController.SmoothCurve(workingPoints, -1f);
            mainPawn.Transform.position = workingPoints[0];
            mainPawn.Transform.forward = Vector3.Normalize(workingPoints[1] - workingPoints[0]);
            UnitMovementType unitMovementType = Presentation.PresentationChoreographyController.MissileTakeOffMovementType;
            PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(workingPoints, unitMovementType, true, false, true, false, null, int.MaxValue);
            moveAlongPoints.ForceFlatten = false;
            moveAlongPoints.ForceFastSteps = true;
            moveAlongPoints.ForbidLocomotionFreeEvents = true;
            moveAlongPoints.ForceDelay = Presentation.PresentationChoreographyController.MissilePreTakeOffDuration;
            mainPawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(OnMissileStrikeTakeOffComplete));
            // The take-off and smoke effects run until OnMissileStrikeTakeOffComplete stops them.
            mainPawn.MainSubPawn.StartFreeEvent(MissileTakeOffEventHashName);
            mainPawn.MainSubPawn.StartFreeEvent(MissileSmokeEventHashName);
            // MissileStrikeTakeOff maps to the attacker take-off sound.
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Hides the missile, stops its launch effects and, if it is still listed, marks it None.
        /// </summary>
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
        /// Moves the unit to the target tile and drops it there from out of sight. The approach
        /// starts high on the side opposite MainDirection, so the missile travels along
        /// MainDirection. It falls to a point straight above the tile and ends MissileSiloDepth
        /// below it.
        /// </summary>
        private void StartMissileStrikePath(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.MissileStrikeDropping;
            WorldPosition worldPosition = new WorldPosition(targetTile);
            airFormationUnits[unitIndex].UpdatePosition(worldPosition);
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.ForceVisualStatus(PresentationVisualStatus.Standard);
            workingPoints.Clear();
            Vector2 oppositeDirection2D = MainDirection.GetOppositeDirection().ToVector2();
            Vector3 direction = new Vector3(oppositeDirection2D.x, 0f, oppositeDirection2D.y);
            direction = Vector3.Normalize(direction);
            Vector3 position = worldPosition.ToVector3(true);
            position -= Vector3.up * Presentation.PresentationChoreographyController.MissileSiloDepth;
            Vector3 risePoint = position + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            Vector3 outOfSightPoint = risePoint + direction * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirOutOfSightHeight;
            workingPoints.Add(outOfSightPoint);
            workingPoints.Add(risePoint);
            workingPoints.Add(position);
            Vector3 targetTilePosition = worldPosition.ToVector3(true);
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(targetTilePosition, workingPoints);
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
            // The smoke and fall-out effects run until OnMissileDropComplete stops them.
            mainPawn.MainSubPawn.StartFreeEvent(MissileFalloutEventHashName);
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// On impact, schedules the hit report with no delay, marks the missile exploded and hides
        /// it. It then stops the effects and plays the destruction sound. It is ignored unless the
        /// unit is still dropping.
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
        /// Launches only units readied by StartNuclearPreparation, using the missile take-off;
        /// other units are left alone.
        /// </summary>
        public void StartNuclearStrikeTakeOff(int targetTile, Cyrotor.Hexagon.Direction direction)
        {
            this.targetTile = targetTile;
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
                if (presentationAirUnit != null && presentationAirUnit.CurrentStatus == PresentationAirUnit.Status.NuclearStrikePreparation)
                {
                    StartMissileStrikeTakeOff(unitIndex);
                }
            }
        }
        
        /// <summary>
        /// Cancels the nuclear strike of every non-null unit, whatever its current status.
        /// </summary>
        public void CancelNuclearStrike()
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                if (airFormationUnits[unitIndex] != null)
                {
                    CancelNuclearStrike(unitIndex);
                }
            }
        }
        
        /// <summary>
        /// Shows the unit on the squadron's tile pointing straight up, waiting for
        /// StartNuclearStrikeTakeOff. IsPreparingAirStrike does not count the
        /// NuclearStrikePreparation status.
        /// </summary>
        private void StartNuclearPreparation(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.NuclearStrikePreparation;
            PresentationPawn mainPawn = airFormationUnits[unitIndex].MainPawn;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Standard);
            mainPawn.Transform.forward = Vector3.up;
            // PostAudioEvent has no sound for the nuclear statuses; it logs a warning and returns.
            PostAudioEvent(unitIndex);
        }
        
        /// <summary>
        /// Hides the unit and ends at None. The NuclearStrikeCancel status is held only while
        /// PostAudioEvent runs.
        /// </summary>
        private void CancelNuclearStrike(int unitIndex)
        {
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.NuclearStrikeCancel;
            airFormationUnits[unitIndex].PresentationUnit.SetVisualStatus(PresentationVisualStatus.Hidden);
            PostAudioEvent(unitIndex);
            airFormationUnits[unitIndex].CurrentStatus = PresentationAirUnit.Status.None;
        }
        
        /// <summary>
        /// Sets the formation to Patrolling, creates units for the squadron's filled slots, then
        /// builds the loop and sends out patrolling units. The units must exist first, because
        /// LaunchPatrolRide only starts units already in the list.
        /// </summary>
        public void InitializePresentationAirFormation()
        {
            currentStatus = Status.Patrolling;
            CreatePresentationAirFormationUnits();
            LaunchPatrolRide();
        }
        
        /// <summary>
        /// Runs the same steps as InitializePresentationAirFormation.
        /// </summary>
        public void RestorePresentationAirFormation()
        {
            currentStatus = Status.Patrolling;
            CreatePresentationAirFormationUnits();
            LaunchPatrolRide();
        }
        
        /// <summary>
        /// Releases the presentation of every unit.
        /// </summary>
        public void Release()
        {
            DestroyPresentationAirUnits();
        }
        
        /// <summary>
        /// Removes units whose GUID is in no filled squadron slot, or whose definition name differs
        /// from the slot's. The scan runs from the end, so each removal inside RemoveAirUnit only
        /// shifts indices already visited.
        /// </summary>
        public void RemoveObsoleteAirUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            for (int i = airFormationUnits.Count - 1; i >= 0; i--)
            {
                int matchingSlotIndex = -1;
                PresentationAirUnit airUnit = airFormationUnits[i];
                SimulationEntityGUID simulationEntityGUID = (SimulationEntityGUID)airUnit.SimulationEntityGuid;
                int slotCount = squadronInfo.AirUnitIndexes.Length;
                for (int slotIndex = 0; slotIndex < slotCount; slotIndex++)
                {
                    int squadronUnitIndex = squadronInfo.AirUnitIndexes[slotIndex];
                    if (squadronUnitIndex < 0)
                    {
                        continue;
                    }

                    SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex];
                    if ((SimulationEntityGUID)squadronUnitInfo.UnitGUID == simulationEntityGUID)
                    {
                        // Same GUID but a different definition name means the presentation is out
                        // of date. Leaving matchingSlotIndex at -1 removes it.
                        if (squadronUnitInfo.UnitInfo.UnitDefinitionName != ((Cyrotor.Mercury.Data.OdinDatatableElement)airUnit.Definition).Name)
                        {
                            break;
                        }

                        matchingSlotIndex = slotIndex;
                        break;
                    }
                }

                if (matchingSlotIndex == -1)
                {
                    RemoveAirUnit(simulationEntityGUID);
                }
            }
        }
        
        /// <summary>
        /// Syncs units with the squadron's slots. A slot with no unit gets one through
        /// RefreshPatrolRide, and a unit whose stored simulation state differs gets the new record
        /// and is re-routed. Unchanged units keep their current path. The stagger is reset, so
        /// take-offs started here begin at zero delay.
        /// </summary>
        public void RefreshAirUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            int count = squadronInfo.AirUnitIndexes.Length;
            delayCounter = 0;
            for (int slotIndex = 0; slotIndex < count; slotIndex++)
            {
                int squadronUnitIndex = squadronInfo.AirUnitIndexes[slotIndex];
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
                    // The new record is stored before the re-route, so later refreshes compare
                    // against the state already handled.
                    airFormationUnits[unitIndexFromUnitGUID].SquadronUnitInfo = squadronUnitInfo;
                    RefreshPatrolRide((SimulationEntityGUID)squadronUnitInfo.UnitGUID, squadronUnitInfo.UnitState);
                }
            }
        }
        
        /// <summary>
        /// Releases the unit and removes it from the list, which moves later units down one index.
        /// An unknown GUID only logs an error.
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
        /// Readies the listed units for an air strike by role. Defenders with ability flag 19 that
        /// are in the air lift off out of sight. For attackers, flag-19 units lift off if in the
        /// air or take off from the tile if idle. Other idle units start by flags 1, 18 and 17 in
        /// that order; each start moves the status off None, so a unit with several of these flags
        /// uses only the first.
        /// </summary>
        public void PrepareForAirStrike(BattleGroupRoleType role, List<Cyrotor.Mercury.Simulation.SimulationEntityGUID> unitGUIDs)
        {
            if (role == BattleGroupRoleType.Defender)
            {
                int count = airFormationUnits.Count;
                for (int unitIndex = 0; unitIndex < count; unitIndex++)
                {
                    PresentationAirUnit airUnit = airFormationUnits[unitIndex];
                    if (unitGUIDs.Contains((SimulationEntityGUID)airUnit.SimulationEntityGuid)
                        && airUnit.Definition.TagAsAbilities[19]
                        && airUnit.CurrentStatus != PresentationAirUnit.Status.None)
                    {
                        StartAirPatrolLiftOff(unitIndex);
                    }
                }

                return;
            }

            if (role == BattleGroupRoleType.Attacker)
            {
                // Reset so the attacker take-offs are staggered from zero.
                delayCounter = 0;
                int count = airFormationUnits.Count;
                for (int unitIndex = 0; unitIndex < count; unitIndex++)
                {
                    PresentationAirUnit airUnit = airFormationUnits[unitIndex];
                    if (!unitGUIDs.Contains((SimulationEntityGUID)airUnit.SimulationEntityGuid))
                    {
                        continue;
                    }

                    if (airUnit.Definition.TagAsAbilities[19])
                    {
                        if (airUnit.CurrentStatus != PresentationAirUnit.Status.None)
                        {
                            StartAirPatrolLiftOff(unitIndex);
                        }
                        else
                        {
                            StartAirStrikeTakeOff(unitIndex);
                        }
                    }
                    else
                    {
                        if (airUnit.Definition.TagAsAbilities[1] && airUnit.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartAirStrikeTakeOff(unitIndex);
                        }

                        if (airUnit.Definition.TagAsAbilities[18] && airUnit.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartMissileStrikeTakeOff(unitIndex);
                        }

                        if (airUnit.Definition.TagAsAbilities[17] && airUnit.CurrentStatus == PresentationAirUnit.Status.None)
                        {
                            StartNuclearPreparation(unitIndex);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves every unit to the squadron's current position and rebuilds the patrol loop around
        /// the territory there.
        /// </summary>
        public void OnPositionChange()
        {
            PresentationSquadron presentationSquadron = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid);
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                airFormationUnits[unitIndex].UpdatePosition(presentationSquadron.WorldPosition);
            }

            LaunchPatrolRide();
        }
        
        /// <summary>
        /// True when any listed unit is in a status other than None or NuclearStrikePreparation,
        /// meaning it is still on a flight leg. Units waiting for a nuclear launch do not count.
        /// </summary>
        public bool IsPreparingAirStrike(List<Cyrotor.Mercury.Simulation.SimulationEntityGUID> unitGUIDs)
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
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
        /// After a strike, flag-19 units whose stored simulation state is Patrolling rejoin the
        /// loop through JoinAirPatrolLoop, whatever their current status.
        /// </summary>
        public void PatrolAfterAirStrike()
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
                if (presentationAirUnit != null
                    && presentationAirUnit.Definition.TagAsAbilities[19]
                    && presentationAirUnit.SquadronUnitInfo.UnitState == SquadronState.Patrolling)
                {
                    JoinAirPatrolLoop(unitIndex);
                }
            }
        }
        
        /// <summary>
        /// Finds a unit by GUID; when there is no match, airUnit is null and the result is false.
        /// </summary>
        public bool TryGetAirUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGuid, out PresentationAirUnit airUnit)
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                if ((SimulationEntityGUID)airFormationUnits[unitIndex].SimulationEntityGuid == entityGuid)
                {
                    airUnit = airFormationUnits[unitIndex];
                    return true;
                }
            }

            airUnit = null;
            return false;
        }
        
        /// <summary>
        /// Forwards the per-frame update to every unit, in list order.
        /// </summary>
        internal void OnUpdate()
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                airFormationUnits[unitIndex].OnUpdate();
            }
        }
        
        /// <summary>
        /// Forwards the late update to every unit, in list order.
        /// </summary>
        internal void OnLateUpdate()
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                airFormationUnits[unitIndex].OnLateUpdate();
            }
        }
        
        /// <summary>
        /// Creates a unit, spawned at the squadron's tile, for each filled slot (index 0 or more)
        /// whose GUID is not already in the list. Calling it again creates nothing for slots
        /// already covered, so the initialise, restore and refresh paths can all call it.
        /// </summary>
        private void CreatePresentationAirFormationUnits()
        {
            SquadronInfo squadronInfo = Presentation.PresentationEntityFactoryController.GetSquadron((ulong)SquadronGuid).SquadronInfo;
            WorldPosition worldPosition = new WorldPosition(squadronInfo.TileIndex);
            int count = squadronInfo.AirUnitIndexes.Length;
            for (int slotIndex = 0; slotIndex < count; slotIndex++)
            {
                int squadronUnitIndex = squadronInfo.AirUnitIndexes[slotIndex];
                if (squadronUnitIndex < 0)
                {
                    continue;
                }

                SquadronUnitInfo squadronUnitInfo = Snapshots.GameSnapshot.PresentationData.SquadronUnitInfo[squadronUnitIndex];
                int existingUnitIndex = -1;
                int unitCount = airFormationUnits.Count;
                for (int unitIndex = 0; unitIndex < unitCount; unitIndex++)
                {
                    if (airFormationUnits[unitIndex].SimulationEntityGuid == squadronUnitInfo.UnitGUID)
                    {
                        existingUnitIndex = unitIndex;
                        break;
                    }
                }

                if (existingUnitIndex == -1)
                {
                    CreateAirFormationUnit(squadronUnitInfo, worldPosition);
                }
            }
        }
        
        /// <summary>
        /// Instantiates the air-unit prefab, initialises it with this formation and the slot's
        /// record, and appends it, so its index is the previous Count.
        /// </summary>
        private void CreateAirFormationUnit(Cyrotor.Mercury.Interop.SquadronUnitInfo squadronUnitInfo, Cyrotor.Mercury.WorldPosition worldPosition)
        {
            PresentationAirUnit presentationAirUnit = UnityEngine.Object.Instantiate<PresentationAirUnit>(PresentationEntityFactoryControllerSettings.Instance.PresentationAirUnitPrefab);
            presentationAirUnit.Initialize(this, squadronUnitInfo, worldPosition);
            airFormationUnits.Add(presentationAirUnit);
        }
        
        /// <summary>
        /// Releases each unit with the default release policy.
        /// </summary>
        private void DestroyPresentationAirUnits()
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                airFormationUnits[unitIndex].Release(PresentationEntity.ReleasePolicy.Default);
            }
        }
        
        /// <summary>
        /// Linear search for the first non-null unit with this GUID; returns -1 when there is none.
        /// Every completion callback checks for -1, so a unit removed while it was moving is
        /// ignored when its movement ends.
        /// </summary>
        private int GetUnitIndexFromUnitGUID(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID)
        {
            int count = airFormationUnits.Count;
            for (int unitIndex = 0; unitIndex < count; unitIndex++)
            {
                PresentationAirUnit presentationAirUnit = airFormationUnits[unitIndex];
                if (presentationAirUnit != null && (SimulationEntityGUID)presentationAirUnit.SimulationEntityGuid == unitGUID)
                {
                    return unitIndex;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Ends a landing from either a patrol or a strike: plays the landing sound, hides the pawn
        /// and marks the unit None. The sound is posted before the status changes, because
        /// PostAudioEvent picks the sound from the status and throws for None. Any other status is
        /// ignored.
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
        /// Plays the sound that matches the unit's current status on its main sub-pawn's emitter,
        /// so callers set the status first. A missing sound pack or sound logs a warning, and the
        /// nuclear statuses have no sound. Statuses not listed, such as None, PatrollingLoop or
        /// Hidden, throw.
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

            if (audioEventHandle == null)
            {
                Diagnostics.LogWarning(string.Format("AirFormation AudioEvent not defined with status {0} for {1} ", currentStatus, mainPawn));
                return;
            }

            audioService.PostEvent(audioEventHandle, mainPawn.MainSubPawn.AudioEmitter.AudioEntityGUID);
        }
    }
}
