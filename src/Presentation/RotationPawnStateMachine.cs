using System;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// State machine to manage rotation animation.
    /// </summary>
    public class RotationPawnStateMachine : AbstractAnimationStateMachine
    {
        /// <summary>
        /// Each step returns true to advance to the next step and false to be called again on a
        /// later update; the array order is the execution order.
        /// </summary>
        protected delegate bool Step(RotationPawnStateMachine fsm, bool isFirstRun);
        /// <summary>
        /// Order matters: delay, then wait for an idle state to start the turn, then wait for the
        /// turn animation to appear, then drive the transforms.
        /// </summary>
        protected static readonly Step[] StaticSteps = new Step[]
        {
            StepWaitingDelay,
            StepWaiting,
            StepWaitingTurning,
            StepTurning,
        };

        /// <summary>
        /// Transform used to compute the current orientation.
        /// </summary>
        public Transform TransformToComputeFrom;

        /// <summary>
        /// Current kind of rotation.
        /// </summary>
        public PawnRotationType RotationType;

        /// <summary>
        /// Is the rotation driven by the turn animation ?
        /// </summary>
        public bool UseRotationAnimation;

        /// <summary>
        /// Fixed at construction from the array length, so the loops never re-read a length from
        /// the array that Release sets to null.
        /// </summary>
        private readonly int rotationTransformInfosCount;
        /// <summary>
        /// Policy chosen from the owner's Turn capability; every start with an Unset policy and
        /// every clear of an active rotation returns to it.
        /// </summary>
        private readonly RotationAnimationPolicy initialRotationAnimationPolicy;
        private RotationTransformInfo[] rotationTransformInfos;
        private RotationAnimationPolicy rotationAnimationPolicy;
        private Vector3 rotationLookDirection;
        private PresentationPawn rotationLookPawn;
        private float[] rotationStart;
        private float[] rotationEnd;

        /// <summary>
        /// Epsilon to check if we need to apply rotation values (compare cos).
        /// </summary>
        private float rotationCosAngleEpsilon = 1;
        /// <summary>
        /// Tracks the initially found rotation animation tag, so we hold on this for the whole machine instantiation.
        /// </summary>
        private int initialTurnTag;
        /// <summary>
        /// Flag to know if rotation needs to be perform
        /// </summary>
        private bool needsRotation;
        /// <summary>
        /// Animation cycle recorded when starting to wait for the rotation animation
        /// </summary>
        private int initialRotationWaitAnimationCycle = -1;
        /// <summary>
        /// Current turn animation tag
        /// </summary>
        private int turnTag;
        /// <summary>
        /// Used to prevent progress to go back to 0 when snapping between state. 
        /// </summary>
        private float previousLinearProgress;

        /// <summary>
        /// Used to play azimuth rotation audio event on handled rotation change value (Unit only)
        /// </summary>
        private bool playAzimuthRotationAudioEvent;

        /// <summary>
        /// Pawns with the Turn capability start with WaitForOneCycle, all others with NoAnimation.
        /// One rotation transform drives the orientation reading; with several, the pawn root is
        /// read instead.
        /// </summary>
        public RotationPawnStateMachine(PresentationPawn ownerPawn, RotationTransformInfo[] rotationTransformInfos)
            : base(ownerPawn, PawnAnimationCapability.None, false)
        {
            this.rotationTransformInfos = rotationTransformInfos;
            this.rotationTransformInfosCount = rotationTransformInfos.Length;
            // All Turn bits must be present, not just any one of them.
            if ((ownerPawn.AnimationCapabilitiesAny & PawnAnimationCapability.Turn) == PawnAnimationCapability.Turn)
            {
                this.rotationAnimationPolicy = RotationAnimationPolicy.WaitForOneCycle;
            }
            else
            {
                this.rotationAnimationPolicy = RotationAnimationPolicy.NoAnimation;
            }
            this.initialRotationAnimationPolicy = this.rotationAnimationPolicy;

            if (this.rotationTransformInfosCount == 1)
            {
                this.TransformToComputeFrom = this.rotationTransformInfos[0].RotationTransform;
            }
            else
            {
                this.TransformToComputeFrom = this.ownerPawn.Transform;
            }

            // Per-transform start and end angles, filled on the first run of StepTurning and
            // indexed like rotationTransformInfos.
            rotationStart = new float[this.rotationTransformInfosCount];
            rotationEnd = new float[this.rotationTransformInfosCount];
        }

        /// <summary>
        /// Starts the state machine that rotates the pawn toward a direction.
        /// </summary>
        /// <param name="direction">Direction to look for (normalized).</param>
        /// <param name="angleEpsilon">Angle delta between the pawn forward and direction to look at (in degree).</param>
        /// <param name="addDelay">Random delay must be added ?</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="policy">Animation policy for rotation.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <returns>Tag IDs or -1 if no direction or state machine already running.</returns>
        public int StartDirectionToLook(Vector3 direction, float angleEpsilon, bool addDelay, PresentationSubPawn[] subPawns, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
        {
            // A zero vector has no heading, so it is rejected before any state is cleared and a
            // running rotation stays untouched.
            if (direction == Vector3.zero)
            {
                Cyrotor.Diagnostics.LogWarning("DirectionToLook is invalid for " + this.ownerPawn);
                return -1;
            }

            // Cleared with isStarting true so UseRotationAnimation and the turn tags survive,
            // which lets a restarted machine keep following a turn already playing.
            ClearRotationStatus(true);
            // Flattened before normalizing so that a vertical component cannot shorten the
            // horizontal heading.
            PawnHelper.Flatten(ref direction);

            if (PresentationPawn.RecordPawnAnimationTimeline) { this.ownerPawn.RecordAnimationEvent(AnimationEventType.SetDirection, direction); }

            this.rotationLookDirection = direction.normalized;
            this.RotationType = PawnRotationType.LookAt;
            // Stored as a cosine so the steps can compare dot products without an acos call. For
            // example, 5 degrees gives about 0.9962, and 0 degrees gives 1, meaning any deviation
            // triggers a turn.
            this.rotationCosAngleEpsilon = Mathf.Cos(angleEpsilon * Mathf.Deg2Rad);
            this.rotationAnimationPolicy = policy == RotationAnimationPolicy.Unset ? this.initialRotationAnimationPolicy : policy;

            // init delay
            this.delayDuration = (addDelay && this.stepIndex == -1) ? (this.ownerPawn.PresentationUnit != null ? this.ownerPawn.PresentationUnit.GetAnimationRandomDelay() : 0) : 0;

            return StartFSM(subPawns, allStepsCompleted);
        }

        public int StartRotate(PresentationPawn.Rotate rotate, PresentationSubPawn[] subPawns, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
        {
            // DeltaAngle keeps the delta within -180 to 180, so the shortest way round is taken.
            // For example, a model at 350 and a target at 10 give +20, not -340.
            rotate.ModelAngleWorld = TransformToComputeFrom.eulerAngles.y;
            rotate.DeltaAngleWorld = Mathf.DeltaAngle(rotate.ModelAngleWorld, rotate.TargetAngleWorld);
            // The float overload turns the summed angle into a direction vector, so a sum outside
            // 0 to 360 is still valid.
            return StartDirectionToLook(rotate.ModelAngleWorld + rotate.DeltaAngleWorld, rotate.Epsilon, rotate.Delay, subPawns, policy, allStepsCompleted);
        }

        /// <summary>
        /// Starts the state machine that rotates the pawn toward a direction.
        /// </summary>
        /// <param name="position">Position to look for.</param>
        /// <param name="angleEpsilon">Angle delta between the pawn forward and position to look at (in degree).</param>
        /// <param name="addDelay">Random delay must be added ?</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="policy">Animation policy for rotation.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <returns>Tag IDs or -1 if no position or state machine already running.</returns>
        public int StartPositionToLook(Vector3 position, float angleEpsilon, bool addDelay, PresentationSubPawn[] subPawns, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
        {
            // The offset is measured from TransformToComputeFrom, which may be the single rotating
            // sub-transform rather than the pawn root.
            return StartDirectionToLook(PawnHelper.Flatten(position - TransformToComputeFrom.position), angleEpsilon, addDelay, subPawns, policy, allStepsCompleted);
        }

        public int StartDirectionToLook(float angle, float angleEpsilon, bool addDelay, PresentationSubPawn[] subPawns, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
        {
            // Unity yaw convention: 0 degrees is +Z and 90 degrees is +X, so sin gives x and cos
            // gives z.
            Vector3 direction = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0, Mathf.Cos(Mathf.Deg2Rad * angle));
            return StartDirectionToLook(direction, angleEpsilon, addDelay, subPawns, policy, allStepsCompleted);
        }

        /// <summary>
        /// Starts the state machine that rotates the pawn toward a pawn.
        /// </summary>
        /// <param name="lookPawn">Pawn to look for.</param>
        /// <param name="angleEpsilon">Angle delta between the pawn forward and direction to look at (in degree).</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="policy">Animation policy for rotation.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <returns>Tag IDs or -1 if no position or state machine already running.</returns>
        public int StartPawnToLook(PresentationPawn lookPawn, float angleEpsilon, PresentationSubPawn[] subPawns, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, PawnActionComplete allStepsCompleted = null)
        {
            // Unlike StartDirectionToLook, this does not call ClearRotationStatus and does not add
            // a delay.
            this.RotationType = PawnRotationType.LookAtPawn;
            this.rotationCosAngleEpsilon = Mathf.Cos(angleEpsilon * Mathf.Deg2Rad);
            this.rotationAnimationPolicy = policy == RotationAnimationPolicy.Unset ? this.initialRotationAnimationPolicy : policy;
            this.rotationLookPawn = lookPawn;

            // The handler is unsubscribed only in Release. Each call subscribes again, so repeated
            // starts on the same pawn add more handlers.
            this.rotationLookPawn.PawnDeath += RotationLookPawn_PawnDeath;

            return StartFSM(subPawns, allStepsCompleted);
        }

        /// <summary>
        /// Stops the state machine.
        /// </summary>
        public override void Stop()
        {
            //Ensure we stop PawnAnimation eventually playing AnimationType.Turning in this state machine.
            this.SetAnimationValue(AnimationVariableNames.StopTurning, true, VariableType.Bool, PawnAnimationCapability.None, true);

            // StopTurning is set before base.Stop so the animator leaves the turn state even if
            // the machine is cut mid-step.
            base.Stop();
        }

        /// <summary>
        /// Releases objects.
        /// </summary>
        public override void Release()
        {
            // The handler is detached before the reference is dropped so a later death of the
            // target cannot call back into a released machine.
            if (this.rotationLookPawn != null)
            {
                this.rotationLookPawn.PawnDeath -= RotationLookPawn_PawnDeath;
            }
            this.rotationLookPawn = null;

            this.TransformToComputeFrom = null;
            this.rotationTransformInfos = null;
            this.rotationStart = null;
            this.rotationEnd = null;

            base.Release();
        }

        /// <summary>
        /// Step waiting start of turning.
        /// "Turning" variable will flag the rotation
        /// OR Wait a particular animation tag if a rotation really need to occur
        /// </summary>
        protected static bool StepWaiting(RotationPawnStateMachine fsm, bool isFirstRun)
        {
            // Skip this step if the rotation is already done
            if (!fsm.needsRotation)
            {
                // needsRotation becomes false when the step finds nothing to turn or the target
                // died, and then every later step passes straight through.
                return true;
            }

            // Check if we need to juste keep rotating (from older fsm)
            if (fsm.wasAlreadyRunningBefore && StepWaitingTurning(fsm, false))
            {
                // When restarted while running, a turn animation already in a current or next
                // state is reused instead of waiting for idle again.
                return true;
            }

            // special case when look at : - check if we are focusing on a dead pawn and stop the rotation
            if (fsm.RotationType == PawnRotationType.LookAtPawn)
            {
                // Returning false after clearing makes the next update skip this step through the
                // needsRotation check above.
                if (fsm.rotationLookPawn == null || fsm.rotationLookPawn.IsDead)
                {
                    fsm.ClearRotationStatus(false);
                    return false;
                }
            }

            // if MetaStateMachine is still running, delay
            if (fsm.ownerPawn.MetaStateFSM.IsRunning)
            {
                // Waits while the meta state machine runs, so the turn animation does not compete
                // with it.
                return false;
            }

            if (isFirstRun)
            {
                // Remove any Idle alt
                fsm.ownerPawn.StopIdleAlt();
            }

            // Angle to look and current angles
            Vector3 lookForwardDirection = fsm.GetCurrentDirectionToLookAt();

            // check if at least one transform has something to do
            // And skip the rest if nothing to turn
            bool somethingToDoInLoop = false;
            for (int index = 0; index < fsm.rotationTransformInfosCount; index++)
            {
                // Used by ref because the array holds structs and the clamp helpers take the info
                // by ref.
                ref RotationTransformInfo rotationTransformInfo = ref fsm.rotationTransformInfos[index];

                Vector3 forward = rotationTransformInfo.RotationTransform.forward;
                forward.y = 0;
                forward.Normalize();

                // An inverted transform looks the opposite way, so its target direction is negated
                // before the clamp and the comparison.
                Vector3 lookForward = rotationTransformInfo.InverseDirection ? -lookForwardDirection : lookForwardDirection;
                fsm.ApplyDirectionClamp(ref lookForward, ref rotationTransformInfo);

                // A dot product at or below the cosine epsilon means the angle is greater than or
                // equal to the tolerance. With the default cosine of 1, any non-identical forward
                // counts as work.
                if (Vector3.Dot(forward, lookForward) <= fsm.rotationCosAngleEpsilon)
                {
                    somethingToDoInLoop = true;
                    break;
                }
            }
            if (!somethingToDoInLoop)
            {
                // A fixed direction that is already met ends the machine; a pawn target keeps
                // polling because the target may move.
                if (fsm.RotationType == PawnRotationType.LookAt)
                {
                    //consume the state machine
                    fsm.ClearRotationStatus(false);
                    return true;
                }
                else
                {
                    // A pawn target keeps polling because it can move; the machine stays on this
                    // step until a turn is needed.
                    return false;
                }
            }

            // start the rotation animation
            bool continueRotation = true;

            if (fsm.rotationAnimationPolicy != RotationAnimationPolicy.NoAnimation)
            {
                // Turning is started only from a settled idle state, or from the walk-stop state
                // while moving, or when idle is the next state.
                PawnAnimator idleAnimator = fsm.GetAnimatorOnState(fsm.ownerPawn.IdleTag, isFirstRun, TagMatchType.CurrentStateNoBlend);
                PawnAnimator nextIdleAnimator = fsm.GetAnimatorOnState(fsm.ownerPawn.IdleTag, isFirstRun, TagMatchType.NextState);

                // Falls back to the walk-stop state only while the movement machine runs.
                if (idleAnimator == null && fsm.ownerPawn.MovementFSM.IsRunning)
                {
                    idleAnimator = fsm.GetAnimatorOnState(AnimationVariableNames.TagWalkStop, isFirstRun, TagMatchType.CurrentStateNoBlend);
                }

                bool animIdleOrWalkFound = idleAnimator != null;
                bool animNextIdleFound = nextIdleAnimator != null;

                // check animation
                continueRotation &= (animIdleOrWalkFound && !idleAnimator.HasNextState()) || animNextIdleFound;
                if (continueRotation)
                {
                    // use rotation animation if at least one animation was found
                    fsm.UseRotationAnimation = true;
                }
                else if (fsm.rotationAnimationPolicy == RotationAnimationPolicy.DontWait)
                {
                    // DontWait rotates at once without animation instead of waiting for idle.
                    continueRotation = true;
                    fsm.UseRotationAnimation = false;  // No more animation
                }
                else if (fsm.rotationAnimationPolicy == RotationAnimationPolicy.WaitForOneCycle)
                {
                    // use the first animator as the base one
                    int animationCycle = (int)fsm.subPawns[0].PawnAnimator.GetCurrentStateNormalizeTime();

                    // A value of -1 means not recorded yet. ClearRotationStatus resets it for
                    // every new rotation.
                    if (fsm.initialRotationWaitAnimationCycle < 0)
                    {
                        fsm.initialRotationWaitAnimationCycle = animationCycle;
                    }
                    else
                    {
                        // Stop waiting if the animator did a loop on the current idle state
                        if (animationCycle != fsm.initialRotationWaitAnimationCycle)
                        {
                            continueRotation = true;
                            // Gives up on the animation after one cycle and turns procedurally.
                            fsm.UseRotationAnimation = false;  // No more animation
                        }
                    }
                }
            }
            // animation policy in fact cannot be supplemented then 
            fsm.UseRotationAnimation &= (fsm.rotationAnimationPolicy != RotationAnimationPolicy.NoAnimation);

            if (continueRotation)
            {
                // DASHBOARD SYNCHRONIZATION (animation could have been changed by another machine)
                if (fsm.UseRotationAnimation)
                {
                    // Gives a signed yaw in degrees, positive clockwise seen from above, so the
                    // animator can choose a left or right turn.
                    float turnDirection = Vector3.SignedAngle(fsm.TransformToComputeFrom.forward, lookForwardDirection, Vector3.up);
                    fsm.SetAnimationValue(AnimationVariableNames.Turning, true, VariableType.Bool, PawnAnimationCapability.None, true);
                    fsm.SetAnimationValue(AnimationVariableNames.Turn, turnDirection, VariableType.Float, PawnAnimationCapability.None, true);
                    fsm.SetAnimationValue(AnimationVariableNames.StopTurning, false, VariableType.Bool, PawnAnimationCapability.None, true);

                    // The tag is recorded now so the next step waits for the turn state that
                    // matches these parameters.
                    fsm.initialTurnTag = fsm.ownerPawn.TurnTag;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Waits for pawn to have an animation playing
        /// </summary>
        protected static bool StepWaitingTurning(RotationPawnStateMachine fsm, bool isFirstRun)
        {
            // Without animation there is no state to wait for.
            if (!fsm.UseRotationAnimation || !fsm.needsRotation)
            {
                return true;
            }

            fsm.turnTag = fsm.initialTurnTag;

            // Wait for the animator to be in any of these given state.
            PawnAnimator animator = fsm.GetAnimatorOnState(fsm.turnTag, isFirstRun, TagMatchType.CurrentOrNextState);
            // If the recorded tag is not found, it retries with the pawn's current TurnTag in case
            // the tag changed between steps.
            if (animator == null)
            {
                fsm.turnTag = fsm.ownerPawn.TurnTag;
                animator = fsm.GetAnimatorOnState(fsm.turnTag, isFirstRun, TagMatchType.CurrentOrNextState);
            }

            return animator != null;
        }

        /// <summary>
        /// Rotates the pawn.
        /// Animator "Turning" will be disable if it is the first run.
        /// "rotationLookDirection" hold the direction looked !
        /// List.RotationTransformInfo :
        ///     -> hold informations talking about the concerned transform
        /// </summary>
        protected static bool StepTurning(RotationPawnStateMachine fsm, bool isFirstRun)
        {
            // Set to false when StepWaiting found nothing to turn or the target died.
            if (!fsm.needsRotation)
            {
                return true;
            }

            if (isFirstRun)
            {
                // Turning is a one-shot request; it is cleared once the turn state is reached so
                // the animator does not loop back into it.
                fsm.SetAnimationValue(AnimationVariableNames.Turning, false, VariableType.Bool, PawnAnimationCapability.None, true);

                // Angle to look at (-180 -> 180)
                Vector3 lookForwardDirection = fsm.GetCurrentDirectionToLookAt();

                for (int index = 0; index < fsm.rotationTransformInfosCount; index++)
                {
                    ref RotationTransformInfo transformInfo = ref fsm.rotationTransformInfos[index];
                    Transform transformInfos = transformInfo.RotationTransform;

                    // The current angle (-180 -> 180)
                    fsm.rotationStart[index] = Mathf.DeltaAngle(0, transformInfos.eulerAngles.y);

                    // Angle to look at (-180 -> 180)
                    Vector3 lookForward = transformInfo.InverseDirection ? -lookForwardDirection : lookForwardDirection;
                    float end = Vector3.SignedAngle(Vector3.forward, lookForward, Vector3.up);
                    // The clamp keeps the end angle out of the transform's forbidden zone relative
                    // to the pawn root.
                    end = fsm.ApplyAngleClamp(end, ref transformInfo);
                    fsm.rotationEnd[index] = end;

                    // Check if the rotation is the azimuth rotation and play the associated audio
                    if (!fsm.playAzimuthRotationAudioEvent && transformInfos != fsm.ownerPawn.Transform && Cyrotor.Mercury.Audio.UnitAudioModule.Instance != null)
                    {
                        fsm.playAzimuthRotationAudioEvent = Cyrotor.Mercury.Audio.UnitAudioModule.Instance.OnAzimutRotationChanged(fsm.ownerPawn, true);
                    }

                }
            }

            float maxProgress = 0;
            float linearProgress = 0;
            float progress = 0;

            if (fsm.UseRotationAnimation)
            {
                // attached to desired animation tag
                linearProgress = fsm.GetLinearProgressForTag(fsm.turnTag);
                // handling transition case preventing appearance/disappearance of animation
                if (linearProgress < fsm.previousLinearProgress) { linearProgress = 1; }
                // SmoothStep eases the angle in and out over the animation's length.
                progress = Mathf.SmoothStep(0, 1, linearProgress);
                fsm.previousLinearProgress = linearProgress;
            }

            for (int index = 0; index < fsm.rotationTransformInfosCount; index++)
            {
                ref RotationTransformInfo transformInfo = ref fsm.rotationTransformInfos[index];

                // case when a rotation animation was not found, do a temporal rotation (calculated from speed constant)
                if (!fsm.UseRotationAnimation)
                {
                    // Without animation, each transform computes its own progress at a constant
                    // speed.
                    linearProgress = fsm.GetUnanimatedRotationProgress(fsm.rotationStart[index], fsm.rotationEnd[index], fsm.ownerPawn.GetAnimationDeltaTime());
                    progress = linearProgress;
                }

                // LerpAngle interpolates along the shortest arc, so -170 to 170 crosses 180
                // instead of sweeping 340 degrees.
                transformInfo.RotationTransform.eulerAngles = Vector3.up * Mathf.LerpAngle(fsm.rotationStart[index], fsm.rotationEnd[index], progress);
                maxProgress = Mathf.Max(maxProgress, progress);
            }

            // The step ends when the furthest transform reaches 1; in animated mode all transforms
            // share the same progress.
            return Mathf.Approximately(maxProgress, 1.0f);
        }

        protected override int GetStepCount()
        {
            return StaticSteps.Length;
        }

        protected override bool CallStep(int index, bool isFirstRun)
        {
            return StaticSteps[index](this, isFirstRun);
        }

        protected override int StartFSM(PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null)
        {
            // Set before base.StartFSM so the first step sees a rotation to do.
            this.needsRotation = true;
            return base.StartFSM(subPawns, allStepsCompleted);
        }

        /// <summary>
        /// Called to inform pawn the state machine is ready to release.
        /// </summary>
        protected override void OnAllStepsCompleted()
        {
            // Clears the target state and resets the turn parameters so the animator leaves the
            // turn.
            ClearRotationStatus(false);

            this.SetAnimationValue(AnimationVariableNames.Turning, false, VariableType.Bool, PawnAnimationCapability.None, true);
            this.SetAnimationValue(AnimationVariableNames.Turn, 0.0f, VariableType.Float, PawnAnimationCapability.None, true);

            // Stops the azimuth sound only if StepTurning started it.
            if(this.playAzimuthRotationAudioEvent && Cyrotor.Mercury.Audio.UnitAudioModule.Instance != null)
            {
                Cyrotor.Mercury.Audio.UnitAudioModule.Instance.OnAzimutRotationChanged(this.ownerPawn, false);
                this.playAzimuthRotationAudioEvent = false;
            }

            base.OnAllStepsCompleted();
        }

        private float ApplyAngleClamp(float targetAngleWorld, ref RotationTransformInfo info)
        {
            // A zero zone means the transform has no restriction.
            if (info.ForbiddenZone == Vector2.zero)
                return targetAngleWorld;

            // compute angle to clamp
            var baseAngle = this.ownerPawn.Transform.eulerAngles.y;
            // The forbidden zone is relative to the pawn root's yaw, not to world axes.
            var relativeAngle = Mathf.DeltaAngle(baseAngle, targetAngleWorld);

            // move to [0;360] range
            relativeAngle = Mathf.DeltaAngle(0, relativeAngle);
            // The zone bounds are in 0 to 360. For example, -30 becomes 330.
            if (relativeAngle < 0) { relativeAngle += 360; }

            // capture if we are within forbidden zone
            if (relativeAngle >= info.ForbiddenZone.x && relativeAngle <= info.ForbiddenZone.y)
            {
                // snap to closest boundaries
                if (relativeAngle < (info.ForbiddenZone.x + info.ForbiddenZone.y) / 2.0f)
                    relativeAngle = info.ForbiddenZone.x;
                else
                    relativeAngle = info.ForbiddenZone.y;
            }

            // reapply to absolute referential 
            targetAngleWorld = baseAngle + relativeAngle;
            
            // go back in [-180;+180] range
            targetAngleWorld = Mathf.DeltaAngle(0, targetAngleWorld);

            // done
            return targetAngleWorld;
        }

        private void ApplyDirectionClamp(ref Vector3 direction, ref RotationTransformInfo info)
        {
            if (info.ForbiddenZone == Vector2.zero)
                return;

            // convert to angle to work and clamp
            float angle = Vector3.SignedAngle(Vector3.forward, direction, Vector3.up);
            // Goes through the angle clamp so the direction and angle paths share one rule.
            angle = this.ApplyAngleClamp(angle, ref info);

            // convert to direction back
            direction = Quaternion.Euler(0, angle, 0) * Vector3.forward;
        }

        /// <summary>
        /// Gets the direction to look at, falls back on the current forward direction.
        /// </summary>
        private Vector3 GetCurrentDirectionToLookAt()
        {
            // The current forward is the fallback, so a missing target produces no turn.
            Vector3 direction = this.TransformToComputeFrom.forward;
            if (this.RotationType == PawnRotationType.LookAtPawn)
            {
                if (this.rotationLookPawn != null && !this.rotationLookPawn.IsDead)
                {
                    Vector3 lookPosition = this.rotationLookPawn.Transform.position;
                    Vector3 position = this.TransformToComputeFrom.position;
                    lookPosition.y = 0;
                    position.y = 0;
                    // Identical flattened positions would normalize to a zero vector, so the
                    // fallback forward is kept.
                    if (lookPosition != position)
                    {
                        direction = (lookPosition - position).normalized;
                    }
                }
            }
            else if (this.rotationLookDirection != Vector3.zero)
            {
                direction = this.rotationLookDirection;
            }
            else
            {
                // Reached only when a fixed-direction rotation has already been cleared.
                Cyrotor.Diagnostics.LogWarning("GetCurrentDirectionToLookAt failed to get a valid direction, use pawn direction.");
            }

            return direction;
        }

        /// <summary>
        /// Calculates the rotation progress for current loop
        /// </summary>
        private float GetUnanimatedRotationProgress(float startingAngle, float wantedAngle, float deltaTime)
        {
            // The absolute shortest arc in degrees, from 0 to 180.
            float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(startingAngle, wantedAngle));

            // Under 0.01 degrees it counts as done at once, avoiding division by a near-zero
            // angle.
            if (deltaAngle < 0.01f)
            {
                // if the angle needed to turn is too low skip rotation
                return 1;
            }
            else
            {
                // using time/rotation speed to get rotation percentage
                float startDistance = Math.Max(Math.Abs(Mathf.DeltaAngle(startingAngle, this.TransformToComputeFrom.eulerAngles.y) / deltaAngle), 0);
                // Adds deltaTime / 0.5 seconds, so a full turn of any size takes about half a
                // second. For example, at 0.1 s per frame each frame adds 0.2.
                startDistance += deltaTime / 0.5f;
                return Math.Min(startDistance, 1);
            }
        }

        /// <summary>
        /// Gets current or next normalized time for specified tag ID for current animators.
        /// Blend are necessary to take into account next tag animators
        /// </summary>
        /// <param name="tagID">tag ID to test for current animator</param>
        /// <returns>0 if no sub pawn is on tag ID, the animator progress otherwise, 1 once the animation ended</returns>
        private float GetLinearProgressForTag(int tagID)
        {
            float linearProgress = 0;
            // The current state takes priority; the next state covers the transition in.
            PawnAnimator currentAnimator = GetAnimatorOnState(tagID, false, TagMatchType.CurrentState, true, true);
            PawnAnimator nextAnimator = GetAnimatorOnState(tagID, false, TagMatchType.NextState, true, true);

            if (currentAnimator != null)
            {
                linearProgress = currentAnimator.GetCurrentStateNormalizeTime();
            }
            else if (nextAnimator != null)
            {
                linearProgress = nextAnimator.GetNextStateNormalizeTime();
            }
            else if (this.previousLinearProgress > 0)
            {
                // Turn animation ended
                linearProgress = 1;
            }
            else
            {
                // No turn animation found, fall back on unanimated rotation.
                this.UseRotationAnimation = false;
            }
            return linearProgress;
        }

        private void RotationLookPawn_PawnDeath(PresentationPawn pawn)
        {
            // Only the tracked target matters, and only while the machine is still in look-at-pawn
            // mode.
            if (this.rotationLookPawn == pawn && this.RotationType == PawnRotationType.LookAtPawn)
            {
                this.rotationLookPawn = null;
                this.Stop();
            }
        }

        /// <summary>
        /// Resets the rotation status.
        /// </summary>
        /// <param name="isStarting">Is the reset done when starting a new rotation ?</param>
        private void ClearRotationStatus(bool isStarting)
        {
            // The policy is reset only if a rotation was active, so a policy set just before a
            // start is kept.
            if (this.needsRotation)
            {
                this.rotationAnimationPolicy = this.initialRotationAnimationPolicy;
            }

            this.RotationType = PawnRotationType.None;
            this.rotationLookPawn = null;
            this.rotationLookDirection = Vector3.zero;
            this.rotationCosAngleEpsilon = 1;
            this.initialRotationWaitAnimationCycle = -1;
            this.needsRotation = false;
            // The base timer is reset to -1.
            this.timer = -1;
            this.previousLinearProgress = 0;

            // On start, the animation flag and turn tags are kept so a running turn can be picked
            // up again. On completion or cancellation, they are wiped.
            if (!isStarting)
            {
                this.UseRotationAnimation = false;
                this.initialTurnTag = 0;
                this.turnTag = 0;
            }
        }
    }
}
