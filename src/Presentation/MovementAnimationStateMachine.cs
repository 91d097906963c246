/*
 * Moves a pawn along a list of path points and keeps its animators in step with that motion. Start
 * copies the movement request and launches a fixed sequence of ten steps, held in StaticSteps.
 * These steps wait for a movement lock, delays and the animation meta state, then prepare and
 * force the move animation, run the per-frame movement, and finally wait for idle.
 * ComputeSegmentInfos turns SmoothPoints into SegmentInfos, which StepMove walks through. It
 * shares currentSegmentIndex, distancePercent and extraDistance with Move and InitializeNewSegment
 * to advance the transform, interpolate yaw, pitch, banking and bending, and drive the MoveX and
 * MoveY animator values. AppendPath and OverwritePath edit SmoothPoints while movement runs and
 * rebuild the segments through ApplyPathModification. ChangeSpeedPercentage blends from the old
 * speed to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Animation state machine for path movement; its steps run in the order listed in StaticSteps,
    /// which the base class reaches through GetStepCount and CallStep.
    /// </summary>
    public class MovementAnimationStateMachine : AbstractAnimationStateMachine
    {
        /// <summary>
        /// Precomputed data for one straight piece of the path between two consecutive SmoothPoints
        /// entries.
        /// </summary>
        public struct PathSegmentInfo
        {
            public bool IsFirstSegment;
            public bool IsLastSegment;
            public Vector3 PointStart;
            public Vector3 PointEnd;
            /// <summary>
            /// Unnormalised vector from PointStart to PointEnd, so its magnitude equals Length.
            /// </summary>
            public Vector3 Direction;
            public float Length;
            /// <summary>
            /// Signed yaw in degrees from the previous segment's flattened direction to this one;
            /// the first segment measures from the transform's forward at computation time.
            /// </summary>
            public float DeltaAngle;
            /// <summary>
            /// Progress through this segment from 0 to 1, written by Move as the pawn advances.
            /// </summary>
            public float CurrentPercentage;
        }
        /// <summary>
        /// A step returns true when it is finished and false while it still has to wait or keep
        /// moving.
        /// </summary>
        protected delegate bool Step(MovementAnimationStateMachine fsm, bool isFirstRun);
        /// <summary>
        /// The order here is the run order: lock, initial delay, meta state, per-row delay, setup,
        /// move animation, forced animation, movement, idle wait.
        /// </summary>
        protected static readonly Step[] StaticSteps = new Step[10]
        {
            StepMovementLock,
            AbstractAnimationStateMachine.StepWaitingDelay,
            StepWaitMetaStateAvailable,
            StepWaitMetaState,
            StepWaitAdditionalDelayPerRow,
            StepInitializeBeforeMovement,
            StepWaitingMovementAnimation,
            StepForceMovementAnimation,
            StepMove,
            StepWaitIdleAfterMovement
        };
        private static readonly int WalkFreeEventNameHash = Animator.StringToHash("Event_00");
        private static readonly int JogFreeEventNameHash = Animator.StringToHash("Event_01");
        private static readonly int RunFreeEventNameHash = Animator.StringToHash("Event_02");
        /// <summary>
        /// Default-valued segment used by Clear to reset segmentInfo.
        /// </summary>
        private static readonly PathSegmentInfo EmptySegment = default;
        /// <summary>
        /// Fraction of TotalPathLength covered so far, recomputed by Move from
        /// currentDistanceTraveled.
        /// </summary>
        public float TotalPathProgressionPercent;
        public float TotalPathLength;
        /// <summary>
        /// Path points the pawn follows; segments are rebuilt from this list whenever it changes.
        /// </summary>
        public List<Vector3> SmoothPoints = new List<Vector3>();
        public UnitMovementPhase MovementPhase;
        public PresentationUnit.MoveAlongPathState MoveAlongState;
        public bool FinishedMovementNotCharging;
        public bool IsWaitingIdleAfterMovement;
        public UnitMovementType MovementType;
        /// <summary>
        /// One entry per consecutive pair of SmoothPoints, so its length is SmoothPoints.Count
        /// minus one.
        /// </summary>
        public PathSegmentInfo[] SegmentInfos;
        private Transform transform;
        private LineRenderer lineRenderer;
        /// <summary>
        /// Movement slow-down taken from a curve on how far the pawn still has to turn; multiplies
        /// the step distance in Move.
        /// </summary>
        private float turnSpeedMultiplier = 1f;
        /// <summary>
        /// Speed factor for the current movement phase: 1 while steady, blending towards 0 while
        /// decelerating.
        /// </summary>
        private float phaseMultiplier = 1f;
        /// <summary>
        /// Temporary animation-speed factor used while ChangeSpeedPercentage blends from the old
        /// speed; it returns to 1 when the blend ends.
        /// </summary>
        private float changeMoveAnimMultiplier = 1f;
        private float changeMoveSpeedMultiplier = 1f;
        private float speedPercentage;
        private bool additionalDelayPerRow;
        /// <summary>
        /// int.MaxValue means no forced final yaw.
        /// </summary>
        private int finalAngle;
        private Transform finalLookAtTarget;
        private bool useDummyAngle;
        private bool forceMovement;
        private bool forbidDeceleration;
        private bool useFlattenPoints;
        private bool forceFastSteps;
        private AnimationMetaState animationMetaState;
        /// <summary>
        /// Distance over which the pawn accelerates or decelerates; 0 disables deceleration.
        /// </summary>
        private float movementTransitionLength;
        private bool smoothMergePath;
        private int currentSegmentIndex;
        /// <summary>
        /// Distance covered along the whole path, in world units.
        /// </summary>
        private float currentDistanceTraveled;
        /// <summary>
        /// Distance left over when a step overshoots the end of a segment; StepMove spends it on
        /// the next segment in the same frame.
        /// </summary>
        private float extraDistance;
        private UnitDefinition definition;
        private bool startNewSegment;
        private float angleStart;
        private float angleEnd;
        /// <summary>
        /// Progress through the current segment; Move clamps it to at most 1.
        /// </summary>
        private float distancePercent;
        private float movementSpeed;
        private float previousMovementSpeed;
        private bool bankingEnabled;
        /// <summary>
        /// Banking values are in the 0 to 1 range, with 0.5 meaning no bank.
        /// </summary>
        private float bankingStart;
        private float bankingEnd;
        private float pitchStart;
        private float pitchEnd;
        private float bendingStart;
        private float bendingEnd;
        private float bendingValue;
        private PathSegmentInfo segmentInfo;
        private float movementPhasePercentage;
        private float animationSpeed;
        private float newAnimationSpeed;
        private float previousAnimationSpeed;
        /// <summary>
        /// Set once the pawn is close enough to the end that the stop animation has been triggered;
        /// later frames move the transform without touching MoveX or MoveY.
        /// </summary>
        private bool ignoreAnimation;
        private bool doFaceOff;
        private bool doFasterRotation;
        private bool blendToCharge;
        private float blendToChargeDuration;
        private float blendToChargeProgress;
        private float blendToChargePreviousMoveTypeY;
        private bool changeMoveType;
        private float changeMoveTypeDuration;
        private float changeMoveTypeProgress;
        private bool neutralBanking;
        private float neutralBankingDuration;
        private float neutralBankingProgress;
        private float neutralBankingPreviousValue;
        private bool forbidLocomotionFreeEvents;
        /// <summary>
        /// True while at least one sub-pawn has a locomotion free event playing.
        /// </summary>
        private bool ongoingFreeEvent;
        public int CurrentSegmentIndex => currentSegmentIndex;
        /// <summary>
        /// Raised with true once movement setup is done and with false from StopAnimation.
        /// </summary>
        public event Action<bool> AnimationStartChanged;
        public MovementAnimationStateMachine(PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability)
            : base(ownerPawn, requiredCapability, false)
        {
            transform = ownerPawn.Transform;
            lineRenderer = ownerPawn.LineRenderer;
        }
        /// <summary>
        /// Copies the movement request and starts the step sequence. A run already in progress is
        /// cleared first without dropping its delegates. Path points are unified for cyclicity
        /// around the pawn's current position before use.
        /// </summary>
        public int Start(ref PresentationPawn.MoveAlongPoints movement, PawnActionComplete allStepsCompleted)
        {
            if (IsRunning)
            {
                Clear(false);
            }
            SmoothPoints.Clear();
            SmoothPoints.AddRange(movement.SmoothPoints);
            Vector3 centerPosition = ownerPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(centerPosition, SmoothPoints);
            MovementType = movement.MovementType;
            speedPercentage = movement.SpeedPercentage;
            additionalDelayPerRow = movement.AdditionalDelayPerRow;
            finalAngle = movement.FinalAngle;
            finalLookAtTarget = movement.FinalLookAtTarget;
            useDummyAngle = movement.UseDummyAngle;
            forceMovement = movement.ForceMovement;
            doFaceOff = movement.IsFaceOff;
            useFlattenPoints = movement.ForceFlatten;
            forceFastSteps = movement.ForceFastSteps;
            forbidDeceleration = movement.ForbidDeceleration;
            bankingEnabled = true;
            forbidLocomotionFreeEvents = movement.ForbidLocomotionFreeEvents;
            ongoingFreeEvent = false;
            // A non-zero ForceDelay overrides the unit's random delay; without UseDelay there is
            // no initial wait.
            if (movement.UseDelay)
            {
                if (movement.ForceDelay != 0f)
                {
                    delayDuration = movement.ForceDelay;
                }
                else
                {
                    delayDuration = ownerPawn.PresentationUnit.GetAnimationRandomDelay();
                }
            }
            else
            {
                delayDuration = 0f;
            }
            MoveAlongState = PresentationUnit.MoveAlongPathState.Setup;
            // Forced movement takes priority, so any other animation state machine on the pawn is
            // stopped first.
            if (forceMovement)
            {
                ownerPawn.StopAllAnimationFSM(this);
            }
            ownerPawn.StopIdleAlt();
            return StartFSM(ownerPawn.SubPawns, allStepsCompleted);
        }
        public override void Stop()
        {
            StopMovement();
            base.Stop();
        }
        /// <summary>
        /// Extends the running path with more points and replaces the final facing and completion
        /// callback. The default forcedFinalAngle of int.MaxValue means no final angle.
        /// </summary>
        public void AppendPath(List<Vector3> newPoints, Transform forcedFinalLookAtTarget = null, int forcedFinalAngle = int.MaxValue, PawnActionComplete uponCompletion = null, bool smoothMergePath = true)
        {
            AddAllStepsCompletedDelegate(uponCompletion);
            SmoothPoints.AddRange(newPoints);
            Vector3 centerPosition = ownerPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(centerPosition, SmoothPoints);
            finalLookAtTarget = forcedFinalLookAtTarget;
            finalAngle = forcedFinalAngle;
            this.smoothMergePath = smoothMergePath;
            int i = 0;
            // The old last segment is no longer last once points are appended.
            for (int segmentCount = SegmentInfos?.Length ?? 0; i < segmentCount; i++)
            {
                SegmentInfos[i].IsLastSegment = false;
            }
            // The transition length is refreshed only when one is already in use, so a run without
            // deceleration stays without it.
            if (movementTransitionLength != 0f)
            {
                movementTransitionLength = ownerPawn.PresentationUnit.GetMovementTransitionLength(MovementType);
            }
            ApplyPathModification(PathModificationType.Append);
        }
        /// <summary>
        /// Sets a new speed. With a positive duration and a different value, it records the current
        /// animation and movement speeds so that UpdateChangeMoveType can blend from them to the
        /// new speed. Otherwise the change is immediate.
        /// </summary>
        public void ChangeSpeedPercentage(float speedPercentage, float duration = 0f)
        {
            if (speedPercentage != this.speedPercentage && duration > 0f)
            {
                changeMoveType = true;
                changeMoveTypeProgress = 0f;
                changeMoveTypeDuration = duration;
                previousAnimationSpeed = newAnimationSpeed;
                previousMovementSpeed = movementSpeed;
            }
            this.speedPercentage = speedPercentage;
            ComputeSafeMovementSpeed();
        }
        /// <summary>
        /// Converts a movement type to its run speed percentage and applies it like
        /// ChangeSpeedPercentage.
        /// </summary>
        public void ChangeMovementType(UnitMovementType movementType, float duration = 0f)
        {
            float runSpeedPercentage = UnitMovementHelper.GetRunSpeedPercentage(movementType);
            ChangeSpeedPercentage(runSpeedPercentage, duration);
        }
        public UnitMovementType GetUnitMovementType()
        {
            return UnitMovementHelper.GetSafeMovementType(speedPercentage);
        }
        /// <summary>
        /// Replaces the whole path and restarts it from its first point. The final look-at target
        /// is dropped, and only the given angle applies.
        /// </summary>
        public void OverwritePath(List<Vector3> newPoints, int forcedFinalAngle = int.MaxValue)
        {
            SmoothPoints.Clear();
            SmoothPoints.AddRange(newPoints);
            Vector3 centerPosition = ownerPawn.Transform.position;
            Presentation.PresentationWorldController.UnifyPositionsCyclicity(centerPosition, SmoothPoints);
            finalAngle = forcedFinalAngle;
            finalLookAtTarget = null;
            ApplyPathModification(PathModificationType.Overwrite);
        }
        /// <summary>
        /// Starts blending MoveY from its current value to 1 over the given duration; StepMove then
        /// uses UpdateSafeMovementAnimationToCharge instead of the normal speed update.
        /// </summary>
        public void BlendToCharge(float duration)
        {
            blendToCharge = true;
            blendToChargeProgress = 0f;
            blendToChargeDuration = duration;
            blendToChargePreviousMoveTypeY = subPawns[0].PawnAnimator.GetFloat(AnimationVariableNames.MoveY);
            // A MoveY of zero is replaced by 0.5 so the blend does not start from a standstill.
            if (blendToChargePreviousMoveTypeY == 0f)
            {
                blendToChargePreviousMoveTypeY = 0.5f;
            }
            // Snaps the movement variation to the nearest multiple of 0.5, e.g. 1.3 becomes 1.5
            // and 0.7 becomes 0.5.
            float roundedVariation = Mathf.Round(subPawns[0].PawnAnimator.GetFloat(AnimationVariableNames.VariationMovement) / 0.5f) * 0.5f;
            SetAnimationValue(AnimationVariableNames.VariationMovement, roundedVariation, VariableType.Float, PawnAnimationCapability.Required, false);
        }
        /// <summary>
        /// Turns banking on or off. With neutralBanking, the current animator banking value is
        /// eased over NeutralBankingDuration towards 0.5 when disabled, or towards the segment
        /// target when enabled.
        /// </summary>
        public void SetBankingEnable(bool enable, bool neutralBanking, bool resetVariation)
        {
            bankingEnabled = enable;
            this.neutralBanking = neutralBanking;
            if (this.neutralBanking)
            {
                neutralBankingDuration = Presentation.PresentationChoreographyController.NeutralBankingDuration;
                neutralBankingProgress = 0f;
                neutralBankingPreviousValue = subPawns[0].PawnAnimator.GetFloat(AnimationVariableNames.Banking);
            }
            // 0.5 is written as the reset movement variation.
            if (!enable && resetVariation)
            {
                SetAnimationValue(AnimationVariableNames.VariationMovement, 0.5f, VariableType.Float, PawnAnimationCapability.Required, false);
            }
        }
        /// <summary>
        /// Returns every movement field to its idle default before the base class clears its own
        /// state; useFlattenPoints defaults to true here.
        /// </summary>
        public override void Clear(bool clearDelegates = true)
        {
            SmoothPoints.Clear();
            smoothMergePath = false;
            MoveAlongState = PresentationUnit.MoveAlongPathState.None;
            TotalPathProgressionPercent = 0f;
            TotalPathLength = 0f;
            MovementPhase = UnitMovementPhase.None;
            SegmentInfos = null;
            animationMetaState = AnimationMetaState.Unknown;
            speedPercentage = 0f;
            forceMovement = false;
            forbidDeceleration = false;
            useDummyAngle = false;
            finalAngle = 0;
            finalLookAtTarget = null;
            additionalDelayPerRow = false;
            useFlattenPoints = true;
            forceFastSteps = false;
            movementTransitionLength = 0f;
            currentSegmentIndex = 0;
            turnSpeedMultiplier = 1f;
            currentDistanceTraveled = 0f;
            extraDistance = 0f;
            definition = null;
            startNewSegment = false;
            angleStart = 0f;
            angleEnd = 0f;
            distancePercent = 0f;
            movementSpeed = 0f;
            previousMovementSpeed = 0f;
            bankingStart = 0f;
            bankingEnd = 0f;
            bendingStart = 0f;
            bendingEnd = 0f;
            bendingValue = 0f;
            pitchStart = 0f;
            pitchEnd = 0f;
            segmentInfo = EmptySegment;
            movementPhasePercentage = 0f;
            animationSpeed = 0f;
            newAnimationSpeed = 0f;
            previousAnimationSpeed = 0f;
            blendToCharge = false;
            FinishedMovementNotCharging = false;
            ignoreAnimation = false;
            phaseMultiplier = 1f;
            IsWaitingIdleAfterMovement = false;
            changeMoveAnimMultiplier = 1f;
            changeMoveSpeedMultiplier = 1f;
            base.Clear(clearDelegates);
        }
        protected override void UpdateFSM(bool isFirstRun = false)
        {
            base.UpdateFSM(isFirstRun);
        }
        protected override int GetStepCount()
        {
            return StaticSteps.Length;
        }
        protected override bool CallStep(int index, bool isFirstRun)
        {
            return StaticSteps[index](this, isFirstRun);
        }
        /// <summary>
        /// When the pawn stops normally, or deceleration already ran, the full stop is applied. A
        /// fast or charging pawn keeps its movement animation and only ends its locomotion free
        /// event. The || binds after the &amp;&amp;.
        /// </summary>
        protected override void OnAllStepsCompleted()
        {
            if (!forceFastSteps && !ownerPawn.IsCharging || FinishedMovementNotCharging)
            {
                StopMovement();
            }
            else
            {
                SetMovementFreeEvent(MovementType, UnitMovementType.Stop);
            }
            base.OnAllStepsCompleted();
        }
        /// <summary>
        /// On the first run a held lock is marked as LockedAndWaiting and the step waits; it
        /// finishes on any run where the lock has returned to None.
        /// </summary>
        private static bool StepMovementLock(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (isFirstRun && fsm.ownerPawn.MovementLock != 0)
            {
                fsm.ownerPawn.SetMovementLockStatus(PresentationPawn.MovementLockType.LockedAndWaiting);
                return false;
            }
            if (fsm.ownerPawn.MovementLock == PresentationPawn.MovementLockType.None)
            {
                return true;
            }
            return false;
        }
        private static bool StepWaitMetaStateAvailable(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            return !fsm.ownerPawn.MetaStateFSM.IsRunning;
        }
        /// <summary>
        /// On the first run it picks and applies the meta state for the requested speed. Each run
        /// re-applies that state if something changed it. Unless movement is forced, it then waits
        /// until an animator is fully on an idle or move state.
        /// </summary>
        private static bool StepWaitMetaState(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (isFirstRun)
            {
                fsm.animationMetaState = fsm.ownerPawn.GetMetaStateForMovement(fsm.speedPercentage, fsm.MovementType);
                fsm.ownerPawn.SetAnimationMetaState(fsm.animationMetaState);
            }
            if (fsm.animationMetaState != fsm.ownerPawn.AnimationMetaState)
            {
                Diagnostics.LogError($"AnimationMetaState changed during Movement StepWaitMetaState of {fsm.ownerPawn}. AnimationState is {fsm.ownerPawn.AnimationMetaState} but should have been {fsm.animationMetaState}.");
                fsm.ownerPawn.SetAnimationMetaState(fsm.animationMetaState);
            }
            if (!fsm.forceMovement && !fsm.IsAnyAnimatorOnState(fsm.ownerPawn.IdleTag, isFirstRun, TagMatchType.CurrentStateNoBlend) && !fsm.IsAnyAnimatorOnState(fsm.ownerPawn.MoveTag, isFirstRun, TagMatchType.CurrentStateNoBlend))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rows behind the first start later unless movement is forced, fast or charging. The delay
        /// is the random delay times (row + 1) divided by the grid length. For example, a delay of
        /// 0.4, row 1 and grid length 4 give 0.4 * 2 / 4 = 0.2.
        /// </summary>
        private static bool StepWaitAdditionalDelayPerRow(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            bool isFastOrCharging = fsm.forceFastSteps || fsm.ownerPawn.IsCharging;
            if (!fsm.forceMovement && fsm.additionalDelayPerRow && fsm.ownerPawn.FormationRow > 0 && !isFastOrCharging)
            {
                fsm.delayDuration = fsm.ownerPawn.PresentationUnit.GetAnimationRandomDelay() * (fsm.ownerPawn.FormationRow + 1) / fsm.ownerPawn.PresentationUnit.PawnsGrid.Length;
            }
            else
            {
                fsm.delayDuration = 0f;
            }
            return AbstractAnimationStateMachine.StepWaitingDelay(fsm, isFirstRun);
        }
        /// <summary>
        /// A positive speedPercentage selects the safe, speed-based setup; otherwise the movement
        /// type and chosen meta state decide the speed and transition length.
        /// </summary>
        private static bool StepInitializeBeforeMovement(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (fsm.speedPercentage > 0f)
            {
                fsm.InitializeMovement(fsm.speedPercentage);
            }
            else
            {
                fsm.InitializeMovement(fsm.MovementType, fsm.animationMetaState);
            }
            fsm.AnimationStartChanged?.Invoke(true);
            return true;
        }
        /// <summary>
        /// Without forced movement this waits until an animator reaches the move tag naturally.
        /// </summary>
        private static bool StepWaitingMovementAnimation(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (fsm.forceMovement)
            {
                return true;
            }
            return fsm.IsAnyAnimatorOnState(fsm.ownerPawn.MoveTag, isFirstRun);
        }
        /// <summary>
        /// For forced movement, it advances the animators in 0.25 steps, up to 100 times, until all
        /// reach the move state. If they never do, it plays the move state for the current meta
        /// state directly.
        /// </summary>
        private static bool StepForceMovementAnimation(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (!fsm.forceMovement)
            {
                return true;
            }
            int tickCount = 0;
            bool allOnMoveState = false;
            while (tickCount < 100)
            {
                for (int i = 0; i < fsm.subPawnsCount; i++)
                {
                    fsm.subPawns[i].PawnAnimator.Update(0.25f);
                }
                tickCount++;
                allOnMoveState = fsm.AreAllAnimatorsOnState(fsm.ownerPawn.MoveTag, isFirstRun);
                if (allOnMoveState)
                {
                    break;
                }
            }
            if (!allOnMoveState)
            {
                int moveState = fsm.GetMoveState();
                for (int j = 0; j < fsm.subPawnsCount; j++)
                {
                    fsm.subPawns[j].PawnAnimator.Play(moveState, 0);
                    fsm.subPawns[j].PawnAnimator.Update(0.25f);
                }
            }
            // The first segment's turn is applied instantly and its DeltaAngle zeroed, so the
            // first segment starts already facing its direction.
            fsm.transform.Rotate(Vector3.up, fsm.SegmentInfos[0].DeltaAngle);
            fsm.SegmentInfos[0].DeltaAngle = 0f;
            fsm.ownerPawn.ResetRotationTransformInstant();
            return true;
        }
        /// <summary>
        /// Runs every frame until the last segment is reached. The first run sets up distances and
        /// may randomise the animation frame; a blend to charge, or a short fast or charging move,
        /// keeps the current frame.
        /// </summary>
        private static bool StepMove(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            if (isFirstRun)
            {
                fsm.MoveAlongState = PresentationUnit.MoveAlongPathState.MoveLoop;
                bool isFastOrCharging = fsm.forceFastSteps || fsm.ownerPawn.IsCharging;
                if (!fsm.blendToCharge && (!isFastOrCharging || fsm.TotalPathLength > Presentation.PresentationChoreographyController.ChargeBlendDistance))
                {
                    fsm.ownerPawn.RandomizeCurrentAnimationFrame(true, false);
                }
                fsm.definition = fsm.ownerPawn.PresentationUnit.UnitDefinition;
                fsm.currentDistanceTraveled = 0f;
                fsm.extraDistance = 0f;
                fsm.startNewSegment = true;
            }
            bool move = true;
            // The first Move uses the frame's speed. If it overshoots a segment, the loop repeats
            // with Move(true) and spends extraDistance on the next segment in the same frame. The
            // loop ends once Move reports the end of the path or no distance is left.
            do
            {
                if (fsm.startNewSegment)
                {
                    fsm.InitializeNewSegment();
                    fsm.startNewSegment = false;
                }
                fsm.UpdateMovementPhase();
                if (!fsm.ignoreAnimation)
                {
                    // Meta states other than HealthySafe drive a directional strafe blend; the
                    // safe state drives a forward speed value.
                    if (fsm.animationMetaState != AnimationMetaState.HealthySafe)
                    {
                        fsm.UpdateStrafeMovementAnimationDirection(isFirstRun);
                    }
                    else if (fsm.blendToCharge)
                    {
                        fsm.UpdateSafeMovementAnimationToCharge(isFirstRun);
                    }
                    else
                    {
                        fsm.UpdateSafeMovementAnimationSpeed(isFirstRun);
                    }
                }
                move = fsm.Move(!move);
                isFirstRun = false;
            }
            while (!move && fsm.extraDistance > 0f);
            return move;
        }
        /// <summary>
        /// Marks the finalize state and neutralises banking on the first run. A normal stop, or a
        /// pawn without BlendIdle capability, also stops movement and picks an idle variation. Only
        /// a pawn that is neither fast nor charging then waits for the idle tag.
        /// </summary>
        private static bool StepWaitIdleAfterMovement(MovementAnimationStateMachine fsm, bool isFirstRun)
        {
            bool isFastOrCharging = fsm.forceFastSteps || fsm.ownerPawn.IsCharging;
            if (isFirstRun)
            {
                fsm.MoveAlongState = PresentationUnit.MoveAlongPathState.Finalize;
                fsm.SetAnimationValue(AnimationVariableNames.Banking, 0.5f, VariableType.Float, PawnAnimationCapability.Required, true);
                fsm.IsWaitingIdleAfterMovement = true;
                if (!isFastOrCharging || fsm.FinishedMovementNotCharging || (fsm.ownerPawn.AnimationCapabilitiesAny & PawnAnimationCapability.BlendIdle) == 0)
                {
                    fsm.StopMovement();
                    float variationValue = fsm.ownerPawn.GetVariationValue(PawnAnimationVariationType.Idle);
                    // Variation values above 1 are applied only to animators with an override
                    // capability.
                    PawnAnimationCapability requiredCapability = ((variationValue > 1f) ? PawnAnimationCapability.AnimatorOverride : PawnAnimationCapability.Required);
                    fsm.SetAnimationValue(AnimationVariableNames.VariationIdle, variationValue, VariableType.Float, requiredCapability, true);
                    fsm.ownerPawn.UpdateAnimationMetaState(false);
                }
            }
            if (!isFastOrCharging)
            {
                return fsm.IsAnyAnimatorOnState(fsm.ownerPawn.IdleTag, isFirstRun);
            }
            return true;
        }
        /// <summary>
        /// Advances the transform along the current segment and updates rotation. It returns true
        /// only when the last segment has been completed. With useExtraDistance, it consumes the
        /// stored overshoot instead of the speed-based step.
        /// </summary>
        private bool Move(bool useExtraDistance)
        {
            float previousDistancePercent = distancePercent;
            float stepDistance;
            if (!useExtraDistance)
            {
                // Speed is scaled by the phase, speed-blend, turn, and unit multipliers, then by
                // the pawn's animation delta time.
                stepDistance = movementSpeed * phaseMultiplier * changeMoveSpeedMultiplier * turnSpeedMultiplier * ownerPawn.UnitSpeedMultiplier;
                stepDistance *= ownerPawn.GetAnimationDeltaTime();
            }
            else
            {
                stepDistance = extraDistance;
            }
            distancePercent = PresentationUnit.PerformMovementStep(transform, segmentInfo.Direction, stepDistance, distancePercent);
            ownerPawn.ApplyAudioModifier(transform.position);
            // Overshoot is turned back into distance. For example, distancePercent 1.2 on a
            // segment of length 5 leaves extraDistance 1.0 and clamps progress to 1.
            if (distancePercent > 1f)
            {
                extraDistance = (distancePercent - 1f) * segmentInfo.Length;
                distancePercent = 1f;
            }
            else
            {
                extraDistance = 0f;
            }
            currentDistanceTraveled += (distancePercent - previousDistancePercent) * segmentInfo.Length;
            TotalPathProgressionPercent = currentDistanceTraveled / TotalPathLength;
            SegmentInfos[currentSegmentIndex].CurrentPercentage = distancePercent;
            // Yaw is interpolated from the facing at segment start to angleEnd by segment
            // progress.
            float yaw = Mathf.LerpAngle(angleStart, angleEnd, distancePercent);
            if (MovementType != UnitMovementType.None)
            {
                // During a face-off, the first two segments keep the previous turnSpeedMultiplier,
                // as does a faster rotation.
                if (!doFaceOff || currentSegmentIndex > 1)
                {
                    if (!doFasterRotation)
                    {
                        float absoluteDeltaAngle = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, yaw));
                        // The curve is sampled with the remaining yaw difference, taken before the
                        // new yaw is applied, so sharp turns change the step speed.
                        turnSpeedMultiplier = Presentation.PresentationChoreographyController.SpeedMultiplierByDeltaAngle.Evaluate(absoluteDeltaAngle);
                    }
                }
                transform.eulerAngles = Vector3.up * yaw;
                if (ownerPawn.PresentationUnit.IsAerial)
                {
                    float pitch = Mathf.LerpAngle(pitchStart, pitchEnd, distancePercent);
                    transform.eulerAngles += Vector3.right * pitch;
                }
                UpdateBankingAndBending();
            }
            else if (!doFaceOff)
            {
                transform.eulerAngles = Vector3.up * yaw;
            }
            // A completed segment moves the index on; past the last one, the path is done.
            if (distancePercent >= 1f)
            {
                currentSegmentIndex++;
                if (currentSegmentIndex < SegmentInfos.Length)
                {
                    startNewSegment = true;
                }
                else
                {
                    return true;
                }
            }
            // Triggers the stop animation early once animationSpeed times the remaining distance
            // drops below StopForesightDuration. After that, ignoreAnimation stops StepMove from
            // writing movement animation values, while the transform keeps moving.
            if (!ignoreAnimation && !ownerPawn.IsCharging && animationSpeed > 0f && animationSpeed * TotalPathLength * (1f - TotalPathProgressionPercent) < Presentation.PresentationChoreographyController.StopForesightDuration)
            {
                StopMovement();
                ignoreAnimation = true;
            }
            return false;
        }
        /// <summary>
        /// Uses the run speed percentage and transition length of the movement type, keeping the
        /// given meta state.
        /// </summary>
        private void InitializeMovement(UnitMovementType movementType, AnimationMetaState animationMetaState)
        {
            float runSpeedPercentage = UnitMovementHelper.GetRunSpeedPercentage(movementType);
            float movementTransitionLength = ownerPawn.PresentationUnit.GetMovementTransitionLength(movementType);
            InitializeMovement(runSpeedPercentage, movementTransitionLength, animationMetaState);
        }
        /// <summary>
        /// Speed-based setup: the transition length comes from the safe movement type matching the
        /// percentage, and the meta state is always HealthySafe.
        /// </summary>
        private void InitializeMovement(float speedPercentage)
        {
            UnitMovementType safeMovementType = UnitMovementHelper.GetSafeMovementType(speedPercentage);
            float movementTransitionLength = ownerPawn.PresentationUnit.GetMovementTransitionLength(safeMovementType);
            InitializeMovement(speedPercentage, movementTransitionLength, AnimationMetaState.HealthySafe);
        }
        /// <summary>
        /// Rebuilds segments from SmoothPoints, resets progress and blends, and switches the
        /// animators to moving with zeroed MoveX and MoveY.
        /// </summary>
        private void InitializeMovement(float speedPercentage, float movementTransitionLength, AnimationMetaState animationMetaState)
        {
            ComputeSegmentInfos(SmoothPoints);
            this.speedPercentage = speedPercentage;
            this.movementTransitionLength = movementTransitionLength;
            this.animationMetaState = animationMetaState;
            TotalPathProgressionPercent = 0f;
            turnSpeedMultiplier = 1f;
            currentSegmentIndex = 0;
            blendToCharge = false;
            neutralBanking = false;
            float variationValue = ownerPawn.GetVariationValue(PawnAnimationVariationType.Movement);
            PawnAnimationCapability requiredCapability = ((variationValue > 1f) ? PawnAnimationCapability.AnimatorOverride : PawnAnimationCapability.Required);
            SetAnimationValue(AnimationVariableNames.VariationMovement, variationValue, VariableType.Float, requiredCapability, true);
            SetAnimationValue(AnimationVariableNames.Moving, true, VariableType.Bool, PawnAnimationCapability.Required, true);
            SetAnimationValue(AnimationVariableNames.MoveX, 0f, VariableType.Float, PawnAnimationCapability.Required, true);
            SetAnimationValue(AnimationVariableNames.MoveY, 0f, VariableType.Float, PawnAnimationCapability.Required, true);
            ownerPawn.StopIdleAlt();
        }
        /// <summary>
        /// Prepares rotation, speed, banking and bending targets for the segment at
        /// currentSegmentIndex. It is called when a new segment starts, or after a path overwrite.
        /// </summary>
        private void InitializeNewSegment()
        {
            // When looping, reaching the last index jumps back to the first segment.
            if (DoesLoop && currentSegmentIndex == SegmentInfos.Length - 1)
            {
                currentSegmentIndex = 0;
            }
            segmentInfo = SegmentInfos[currentSegmentIndex];
            angleStart = transform.eulerAngles.y;
            angleEnd = 0f;
            pitchStart = transform.eulerAngles.x;
            pitchEnd = transform.eulerAngles.x;
            distancePercent = 0f;
            // Movement speed is re-read per segment, so a speed change takes full effect from the
            // next segment.
            if (animationMetaState == AnimationMetaState.HealthySafe)
            {
                movementSpeed = definition.GetSafeMovementSpeed(speedPercentage);
            }
            else
            {
                movementSpeed = definition.GetMovementSpeed(UnitMovementType.None);
            }
            float turnAngle = segmentInfo.DeltaAngle;
            // The final segment uses the forced angle, or the dummy's yaw, only when there is no
            // look-at target.
            if (segmentInfo.IsLastSegment && finalLookAtTarget == null && (finalAngle != int.MaxValue || useDummyAngle))
            {
                if (finalAngle != int.MaxValue)
                {
                    angleEnd = finalAngle;
                }
                else
                {
                    angleEnd = ownerPawn.Dummy.Transform.eulerAngles.y;
                }
            }
            else
            {
                if (Presentation.PresentationChoreographyController.UseSegmentDeltaAngle)
                {
                    angleEnd = angleStart + segmentInfo.DeltaAngle;
                }
                else
                {
                    Vector3 to;
                    if (segmentInfo.IsLastSegment && finalLookAtTarget != null)
                    {
                        to = finalLookAtTarget.position - segmentInfo.PointEnd;
                    }
                    else
                    {
                        // Aims halfway between this segment and the next. For example, east then
                        // north gives north-east, so the turn is spread over both segments.
                        to = segmentInfo.Direction;
                        if (currentSegmentIndex + 1 < SegmentInfos.Length)
                        {
                            to += SegmentInfos[currentSegmentIndex + 1].Direction;
                            to /= 2f;
                        }
                    }
                    Vector3 rhs = PawnHelper.Flatten(to);
                    // The angle is measured from the current facing, so turnAngle now holds the turn
                    // still to be made rather than the segment's stored DeltaAngle; banking and
                    // bending below use it.
                    turnAngle = Vector3.SignedAngle(PawnHelper.Flatten(transform.forward), rhs, Vector3.up);
                    angleEnd = angleStart + turnAngle;
                }
                // Pitch for aerial units comes from the vertical slope. For example, a direction
                // rising at 45 degrees gives from = (1, 1) and a pitch of -45.
                if (ownerPawn.PresentationUnit.IsAerial)
                {
                    float x = segmentInfo.Direction.ToXZVector2().magnitude;
                    Vector2 from = new Vector2(x, segmentInfo.Direction.y);
                    pitchEnd = Vector2.SignedAngle(from, Vector2.right);
                }
            }
            // Banking continues from the animator's current value, and bending from the last
            // applied value, so segment changes do not jump.
            bankingStart = subPawns[0].PawnAnimator.GetFloat(AnimationVariableNames.Banking);
            bendingStart = bendingValue;
            if (segmentInfo.IsLastSegment)
            {
                bankingEnd = 0.5f;
                bendingEnd = 0f;
            }
            else
            {
                float maxBankingAngle = Presentation.PresentationChoreographyController.BankingMaximumAngle;
                if (ownerPawn.PresentationUnit.IsAerial)
                {
                    maxBankingAngle = Presentation.PresentationChoreographyController.AerialBankingMaximumAngle;
                }
                // A signed turn maps into 0 to 1 around 0.5. With a maximum of 60, a 30 degree
                // turn gives 0.75, and -120 gives -0.5, clamped to 0.
                bankingEnd = turnAngle / maxBankingAngle;
                bankingEnd = Mathf.Clamp01(bankingEnd / 2f + 0.5f);
                float maxBendingAngle = Presentation.PresentationChoreographyController.BendingMaximumAngle;
                bendingEnd = turnAngle * Presentation.PresentationChoreographyController.BendingFactor;
                bendingEnd = Mathf.Clamp(bendingEnd, 0f - maxBendingAngle, maxBendingAngle);
            }
            // Once the pawn has travelled past ReturnTrajectoryFaceOffDistance, it ends the
            // face-off. Rotation stops being slowed and the pawn is switched back to the safe meta
            // state, with OnFaceOffEnded passed to SetAnimationMetaState.
            if (doFaceOff && currentDistanceTraveled > Presentation.PresentationChoreographyController.ReturnTrajectoryFaceOffDistance)
            {
                doFaceOff = false;
                doFasterRotation = true;
                ownerPawn.SetAnimationMetaState(AnimationMetaState.HealthySafe, false, OnFaceOffEnded);
            }
            else
            {
                doFasterRotation = false;
            }
        }
        /// <summary>
        /// Picks the animator state played when movement is forced; HealthyCharged uses the fight
        /// variant only while fighting.
        /// </summary>
        private int GetMoveState()
        {
            switch (animationMetaState)
            {
                case AnimationMetaState.HealthySafe:
                    return AnimationVariableNames.SafeMoveState;
                case AnimationMetaState.HealthyCharged:
                    if (!ownerPawn.IsFighting)
                    {
                        return AnimationVariableNames.PreparedProtectMoveState;
                    }
                    return AnimationVariableNames.PreparedFightMoveState;
                case AnimationMetaState.Clash:
                    return AnimationVariableNames.ClashMoveState;
                default:
                    return AnimationVariableNames.SafeMoveState;
            }
        }
        /// <summary>
        /// Resets phase progress only on an actual change and records the change when timeline
        /// recording is on.
        /// </summary>
        private void SetMovementPhase(UnitMovementPhase phase)
        {
            if (MovementPhase != phase)
            {
                MovementPhase = phase;
                movementPhasePercentage = 0f;
                if (PresentationPawn.RecordPawnAnimationTimeline)
                {
                    ownerPawn.RecordAnimationEvent(AnimationEventType.SetMovementState, phase);
                }
            }
        }
        /// <summary>
        /// Advances the phase from distances. For example, on a 20-unit path at 0.9 progress, 2
        /// units remain; with a transition length of 3, the pawn enters deceleration, with progress
        /// 1 - 2/3 ≈ 0.33.
        /// </summary>
        private void UpdateMovementPhase()
        {
            switch (MovementPhase)
            {
                case UnitMovementPhase.None:
                    SetMovementPhase(UnitMovementPhase.Steady);
                    break;
                case UnitMovementPhase.Acceleration:
                    {
                        float accelerationProgress = movementPhasePercentage = Mathf.Clamp01(TotalPathLength * TotalPathProgressionPercent / movementTransitionLength);
                        if (accelerationProgress >= 1f)
                        {
                            SetMovementPhase(UnitMovementPhase.Steady);
                        }
                        break;
                    }
                case UnitMovementPhase.Steady:
                    {
                        // Fast or charging pawns never decelerate here; they keep moving at full
                        // speed through the end of the path.
                        bool isFastOrCharging = forceFastSteps || ownerPawn.IsCharging;
                        if (!forbidDeceleration && movementTransitionLength > 0f && TotalPathLength * (1f - TotalPathProgressionPercent) <= movementTransitionLength)
                        {
                            if (!isFastOrCharging)
                            {
                                FinishedMovementNotCharging = true;
                                SetMovementPhase(UnitMovementPhase.Deceleration);
                            }
                        }
                        else if (TotalPathProgressionPercent >= 1f && !isFastOrCharging)
                        {
                            SetMovementPhase(UnitMovementPhase.Finished);
                        }
                        break;
                    }
                case UnitMovementPhase.Deceleration:
                    {
                        float remainingDistance = TotalPathLength * (1f - TotalPathProgressionPercent);
                        float decelerationProgress = movementPhasePercentage = 1f - Mathf.Clamp01(remainingDistance / movementTransitionLength);
                        if (decelerationProgress >= 1f)
                        {
                            SetMovementPhase(UnitMovementPhase.Finished);
                        }
                        break;
                    }
                case UnitMovementPhase.Finished:
                    TotalPathProgressionPercent = 0f;
                    break;
            }
        }
        /// <summary>
        /// Sets MoveX and MoveY to the segment direction in the pawn's local space. For example, a
        /// segment straight to the pawn's right gives MoveX 1 and MoveY 0.
        /// </summary>
        private void UpdateStrafeMovementAnimationDirection(bool isFirstRun)
        {
            if (SmoothPoints.Count <= 1 || MovementPhase == UnitMovementPhase.Finished)
            {
                return;
            }
            Vector3 direction = (segmentInfo.PointEnd - segmentInfo.PointStart).normalized;
            Vector3 localDirection = transform.InverseTransformDirection(direction);
            SetAnimationValue(AnimationVariableNames.MoveX, localDirection.x, VariableType.Float, PawnAnimationCapability.Required, false);
            SetAnimationValue(AnimationVariableNames.MoveY, localDirection.z, VariableType.Float, PawnAnimationCapability.Required, false);
        }
        /// <summary>
        /// Lerps both speed multipliers from the old-to-new ratio up to 1 over
        /// changeMoveTypeDuration, using scaled time. For example, going from animation speed 0.5
        /// to 1 starts the multiplier at 0.5.
        /// </summary>
        private void UpdateChangeMoveType(bool isFirstRun)
        {
            if (!changeMoveType)
            {
                return;
            }
            changeMoveTypeProgress += Time.deltaTime * ownerPawn.PresentationUnit.PresentationEntityHolder.GetTimescale();
            float progress = Mathf.Clamp01(changeMoveTypeProgress / changeMoveTypeDuration);
            float startAnimMultiplier = previousAnimationSpeed / animationSpeed;
            changeMoveAnimMultiplier = Mathf.Lerp(startAnimMultiplier, 1f, progress);
            float startSpeedMultiplier = previousMovementSpeed / movementSpeed;
            changeMoveSpeedMultiplier = Mathf.Lerp(startSpeedMultiplier, 1f, progress);
            if (progress >= 1f)
            {
                changeMoveAnimMultiplier = 1f;
                changeMoveSpeedMultiplier = 1f;
                changeMoveType = false;
            }
        }
        /// <summary>
        /// Writes the forward animation speed as the base speed times phase and speed-blend
        /// factors. The speed blend advances only in the steady phase.
        /// </summary>
        private void UpdateSafeMovementAnimationSpeed(bool isFirstRun)
        {
            if (MovementPhase == UnitMovementPhase.Finished)
            {
                return;
            }
            if (isFirstRun)
            {
                ComputeSafeMovementSpeed();
            }
            switch (MovementPhase)
            {
                case UnitMovementPhase.Acceleration:
                    phaseMultiplier = Mathf.Lerp(0f, 1f, movementPhasePercentage);
                    break;
                case UnitMovementPhase.Steady:
                    phaseMultiplier = 1f;
                    UpdateChangeMoveType(isFirstRun);
                    break;
                case UnitMovementPhase.Deceleration:
                    phaseMultiplier = Mathf.Lerp(1f, 0f, movementPhasePercentage);
                    break;
            }
            newAnimationSpeed = animationSpeed * phaseMultiplier * changeMoveAnimMultiplier;
            SetAnimationValue(AnimationVariableNames.MoveY, newAnimationSpeed, VariableType.Float, PawnAnimationCapability.Required, false);
        }
        /// <summary>
        /// Uses scaled time to ease MoveY from the value captured by BlendToCharge up to 1.
        /// </summary>
        private void UpdateSafeMovementAnimationToCharge(bool isFirstRun)
        {
            blendToChargeProgress += Time.deltaTime * ownerPawn.PresentationUnit.PresentationEntityHolder.GetTimescale();
            float progress = Mathf.Clamp01(blendToChargeProgress / blendToChargeDuration);
            float value = Mathf.Lerp(blendToChargePreviousMoveTypeY, 1f, progress);
            SetAnimationValue(AnimationVariableNames.MoveY, value, VariableType.Float, PawnAnimationCapability.Required, false);
        }
        /// <summary>
        /// Banking eases from its segment start value to its end value by segment progress. A
        /// neutral-banking blend overrides this until it completes, and disabled banking holds 0.5.
        /// Both values are applied only while a movement type is set.
        /// </summary>
        private void UpdateBankingAndBending()
        {
            float bankingValue = 0.5f;
            if (neutralBanking)
            {
                neutralBankingProgress += Time.deltaTime * ownerPawn.PresentationUnit.PresentationEntityHolder.GetTimescale();
                float t = Mathf.Clamp01(neutralBankingProgress / neutralBankingDuration);
                bankingValue = ((!bankingEnabled) ? Mathf.SmoothStep(neutralBankingPreviousValue, 0.5f, t) : Mathf.SmoothStep(neutralBankingPreviousValue, bankingEnd, t));
                if (t >= 1f)
                {
                    neutralBanking = false;
                }
            }
            else if (bankingEnabled)
            {
                bankingValue = Mathf.SmoothStep(bankingStart, bankingEnd, distancePercent);
            }
            if (MovementType != UnitMovementType.None)
            {
                SetAnimationValue(AnimationVariableNames.Banking, bankingValue, VariableType.Float, PawnAnimationCapability.Required, false);
                bendingValue = Mathf.SmoothStep(bendingStart, bendingEnd, distancePercent);
                ownerPawn.ApplyBending(bendingValue);
            }
        }
        /// <summary>
        /// Derives animation speed and the safe movement type from speedPercentage. It switches the
        /// free event if the type changed and clears newAnimationSpeed until the next speed update.
        /// </summary>
        private void ComputeSafeMovementSpeed()
        {
            animationSpeed = PawnHelper.GetAnimationMovementSpeed(speedPercentage);
            UnitMovementType movementType = MovementType;
            MovementType = UnitMovementHelper.GetSafeMovementType(speedPercentage);
            SetMovementFreeEvent(movementType, MovementType);
            newAnimationSpeed = 0f;
        }
        /// <summary>
        /// For each sub-pawn, it stops the previous event only if one is ongoing and the sub-pawn
        /// accepts it, then starts the new one where accepted. The same type with an event already
        /// playing does nothing.
        /// </summary>
        private void SetMovementFreeEvent(UnitMovementType previousMovementType, UnitMovementType movementType)
        {
            if (forbidLocomotionFreeEvents)
            {
                return;
            }
            if (ongoingFreeEvent && previousMovementType == movementType)
            {
                return;
            }
            int previousMovementTypeHash = GetMovementTypeHash(previousMovementType);
            int newMovementTypeHash = GetMovementTypeHash(movementType);
            int subPawnCount = ownerPawn.SubPawnCount;
            for (int i = 0; i < subPawnCount; i++)
            {
                PresentationSubPawn presentationSubPawn = ownerPawn.SubPawns[i];
                bool stopsPreviousEvent = presentationSubPawn.AcceptsFreeEventHash(previousMovementTypeHash) && ongoingFreeEvent;
                bool startsNewEvent = presentationSubPawn.AcceptsFreeEventHash(newMovementTypeHash);
                if (stopsPreviousEvent)
                {
                    presentationSubPawn.StopFreeEvent(previousMovementTypeHash);
                }
                if (startsNewEvent)
                {
                    presentationSubPawn.StartFreeEvent(newMovementTypeHash);
                    ongoingFreeEvent = true;
                }
                if (stopsPreviousEvent && !startsNewEvent)
                {
                    ongoingFreeEvent = false;
                }
            }
        }
        /// <summary>
        /// Stop maps to -1, and WillJog shares the walk event with None; any other type throws.
        /// </summary>
        private int GetMovementTypeHash(UnitMovementType movementType)
        {
            return movementType switch
            {
                UnitMovementType.Stop => -1, 
                UnitMovementType.WillJog => WalkFreeEventNameHash, 
                UnitMovementType.None => WalkFreeEventNameHash, 
                UnitMovementType.CanJog => JogFreeEventNameHash, 
                UnitMovementType.CanRun => RunFreeEventNameHash, 
                _ => throw new ArgumentOutOfRangeException(), 
            };
        }
        /// <summary>
        /// Ends charging and any blends, stops the locomotion free event, and sets the animators to
        /// not moving.
        /// </summary>
        private void StopMovement()
        {
            MoveAlongState = PresentationUnit.MoveAlongPathState.None;
            ownerPawn.IsCharging = false;
            blendToCharge = false;
            neutralBanking = false;
            SetMovementFreeEvent(MovementType, UnitMovementType.Stop);
            StopAnimation();
        }
        private void StopAnimation()
        {
            SetAnimationValue(AnimationVariableNames.Moving, false, VariableType.Bool, PawnAnimationCapability.Required, true);
            SetAnimationValue(AnimationVariableNames.MoveX, 0f, VariableType.Float, PawnAnimationCapability.Required, true);
            SetAnimationValue(AnimationVariableNames.MoveY, 0f, VariableType.Float, PawnAnimationCapability.Required, true);
            this.AnimationStartChanged?.Invoke(false);
        }
        /// <summary>
        /// Applies a path change made to SmoothPoints and rebuilds segments. An empty path stops
        /// movement at once. It returns false only for None.
        /// </summary>
        private bool ApplyPathModification(PathModificationType pathModification)
        {
            if (pathModification == PathModificationType.None)
            {
                return false;
            }
            if (SmoothPoints.Count == 0)
            {
                StopMovement();
                return true;
            }
            else if (pathModification == PathModificationType.Append)
            {
                if (currentSegmentIndex < SmoothPoints.Count)
                {
                    // Re-smooths only the points ahead of the current segment. For example, with 6
                    // points and index 2, points 3 to 5 are smoothed and put back.
                    if (smoothMergePath)
                    {
                        List<Vector3> range = SmoothPoints.GetRange(currentSegmentIndex + 1, SmoothPoints.Count - currentSegmentIndex - 1);
                        Presentation.PresentationChoreographyController.SmoothCurve(range, -1f);
                        SmoothPoints.RemoveRange(currentSegmentIndex + 1, SmoothPoints.Count - currentSegmentIndex - 1);
                        SmoothPoints.AddRange(range);
                    }
                }
                else
                {
                    // Forces the current segment to count as finished.
                    distancePercent = 1f;
                }
            }
            else if (pathModification == PathModificationType.Overwrite)
            {
                // Restarts from the first segment; distancePercent 1 with startNewSegment makes
                // StepMove set up segment 0 on its next run.
                currentSegmentIndex = 0;
                TotalPathProgressionPercent = 0f;
                currentDistanceTraveled = 0f;
                distancePercent = 1f;
                startNewSegment = true;
                if (MovementPhase != UnitMovementPhase.Acceleration)
                {
                    movementPhasePercentage = 0f;
                }
            }
            ComputeSegmentInfos(SmoothPoints);
            ownerPawn.UnitSpeedMultiplier = 1f;
            // An overwrite recomputes speed from the unit's movement type, or from the new path
            // length when the unit is stopped.
            if (pathModification == PathModificationType.Overwrite && MovementType != UnitMovementType.None)
            {
                if (ownerPawn.PresentationUnit.MovementType != UnitMovementType.Stop)
                {
                    speedPercentage = UnitMovementHelper.GetRunSpeedPercentage(ownerPawn.PresentationUnit.MovementType);
                }
                else
                {
                    speedPercentage = UnitMovementHelper.GetRunSpeedPercentage(TotalPathLength);
                }
                ComputeSafeMovementSpeed();
            }
            DrawPathDebug();
            return true;
        }
        /// <summary>
        /// Builds count - 1 segments, recomputes TotalPathLength as their sum, and stores each
        /// signed yaw change from the previous direction. One point gives an empty array.
        /// </summary>
        private void ComputeSegmentInfos(List<Vector3> smoothPoints)
        {
            TotalPathLength = 0f;
            int count = smoothPoints.Count;
            SegmentInfos = new PathSegmentInfo[count - 1];
            for (int i = 0; i < count - 1; i++)
            {
                PathSegmentInfo pathSegmentInfo = new PathSegmentInfo
                {
                    IsFirstSegment = i == 0,
                    IsLastSegment = i == SegmentInfos.Length - 1,
                    PointStart = (useFlattenPoints ? PawnHelper.Flatten(smoothPoints[i]) : smoothPoints[i]),
                    PointEnd = (useFlattenPoints ? PawnHelper.Flatten(smoothPoints[i + 1]) : smoothPoints[i + 1])
                };
                pathSegmentInfo.Direction = pathSegmentInfo.PointEnd - pathSegmentInfo.PointStart;
                pathSegmentInfo.Length = pathSegmentInfo.Direction.magnitude;
                TotalPathLength += pathSegmentInfo.Length;
                Vector3 previousDirection = ((i == 0) ? transform.forward : SegmentInfos[i - 1].Direction);
                pathSegmentInfo.DeltaAngle = Vector3.SignedAngle(PawnHelper.Flatten(previousDirection), PawnHelper.Flatten(pathSegmentInfo.Direction), Vector3.up);
                SegmentInfos[i] = pathSegmentInfo;
            }
            if (PresentationPawn.RecordPawnAnimationTimeline)
            {
                ownerPawn.RecordAnimationEvent(AnimationEventType.ComputedPath, SegmentInfos.Length);
            }
        }
        /// <summary>
        /// Passed to SetAnimationMetaState when a face-off ends; it adopts the pawn's new meta
        /// state and switches to run speed with a matching transition length.
        /// </summary>
        private void OnFaceOffEnded(PresentationPawn pawn)
        {
            animationMetaState = ownerPawn.AnimationMetaState;
            speedPercentage = UnitMovementHelper.GetRunSpeedPercentage(UnitMovementType.CanRun);
            ComputeSafeMovementSpeed();
            movementTransitionLength = ownerPawn.PresentationUnit.GetMovementTransitionLength(MovementType);
        }
        private void DrawPathDebug()
        {
        }
    }
}
