using System;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// State machine to manage animator's variable.
    /// </summary>
    public class SimpleAnimationStateMachine : AbstractAnimationStateMachine
    {
        /// <summary>
        /// Each step returns true to advance and false to retry on a later update.
        /// </summary>
        protected delegate bool Step(SimpleAnimationStateMachine fsm, bool isFirstRun);
        /// <summary>
        /// Order: delay, wait for a start state then set the parameter, wait for a destination
        /// state, then wait for the chosen progress in it.
        /// </summary>
        protected static readonly Step[] StaticSteps = new Step[]
        {
            StepWaitingDelay,
            StepWaitingStart,
            StepWaitingEnd,
            StepWaitingEndCompletion
        };

        /// <summary>
        /// Type of the animator's variables like Int, Float or Bool.
        /// </summary>
        protected VariableType variableType;

        /// <summary>
        /// ID of the variable to set.
        /// </summary>
        protected int variableID;

        /// <summary>
        /// Array of IDs that contains Start and/or Destination state. Can be null if the state machine is only here to wait for a state completion.
        /// A pair with Start and/or Destination state can contain a null array.
        /// </summary>
        protected AnimationIDsPair[] idPairs;

        /// <summary>
        /// Value to set in the animator's variables.
        /// </summary>
        protected float variableValue;

        /// <summary>
        /// Is the state machine can be start while it is still running ?
        /// </summary>
        protected bool isResetAllowed;
        
        /// <summary>
        /// Waiting for this progression (0.0-1.0) in the current state. 0 by default, no waiting.
        /// State machine will be completed when the progression is reached.
        /// </summary>
        protected float waitForEndStatePercentage;

        /// <summary>
        /// idPairs.Length or 0 if null.
        /// </summary>
        protected int idPairsCount;

        /// <summary>
        /// Tag match type for End states
        /// </summary>
        protected TagMatchType endStateTagMatchType;

        /// <summary>
        /// If false, all sub pawn animators must reached the end animation to continue the state machine.
        /// If true, any sub pawn animator is ok.
        /// </summary>
        protected bool isStepWaitingEndAnySubPawn;

        /// <summary>
        /// Index of the Start/Destination pair found.
        /// </summary>
        protected int startPairIndex;

        /// <summary>
        /// Index of the Start/Destination pair ID found.
        /// </summary>
        protected int startPairIDIndex;

        /// <summary>
        /// Index of the Destination ID found.
        /// </summary>
        protected int destinationPairIndex;

        /// <summary>
        /// Tag match type for Start states
        /// </summary>
        protected TagMatchType startStateTagMatchType = TagMatchType.CurrentStateNoBlend;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="variableID">ID of the variable (animator's parameters) to set.</param>
        /// <param name="variableType">Type of the variable to set.</param>
        /// <param name="idPairs">Array of state IDs to find. See "idPairs" members.</param>
        /// <param name="ownerPawn">Owner pawn of the state machine.</param>
        /// <param name="requiredCapability">Capability required</param>
        /// <param name="updateAfterDeath">Must this machine be updated even pawn is dying.</param>
        /// <param name="stepWaitingEndAnySubPawn">State machine can complete with only one sub pawn.</param>
        public SimpleAnimationStateMachine(int variableID, VariableType variableType, AnimationIDsPair[] idPairs, PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability, bool updateAfterDeath = false, bool stepWaitingEndAnySubPawn = false)
            : base(ownerPawn, requiredCapability, updateAfterDeath)
        {
            this.variableID = variableID;
            this.variableType = variableType;
            this.idPairs = idPairs;
            // Cached so a null idPairs counts as zero pairs.
            this.idPairsCount = idPairs != null ? idPairs.Length : 0;
            this.isStepWaitingEndAnySubPawn = stepWaitingEndAnySubPawn;
        }

        /// <summary>
        /// Animator's state machine on Int type.
        /// </summary>
        /// <param name="value">Variable value to set.</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <param name="delay">Must a random delay be used at the beginning ?</param>
        /// <param name="allowReset">Can the state machine be start while it is already running ?</param>
        /// <param name="waitForEndStatePercentage">
        /// 0 by default. No waiting.
        /// Waiting for this progression (0.0-1.0) in the current state.
        /// State machine will be completed when the progression is reached.
        /// </param>
        /// <param name="endStateTagMatchType">Match type for the destination, additionally we can wait for the next state.</param>
        /// <returns>True is animation has been started successfully, false otherwise.</returns>
        public virtual bool Start(int value, PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
        {
            // The int is widened to float and stored like the other overloads.
            return this.Start(subPawns, value, allStepsCompleted, delay, allowReset, waitForEndStatePercentage, endStateTagMatchType);
        }

        /// <summary>
        /// Animator's state machine on Float type.
        /// </summary>
        /// <param name="value">Variable value to set.</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed.</param>
        /// <param name="delay">Must a random delay be used at the beginning ?</param>
        /// <param name="allowReset">Can the state machine be start while it is already running ?</param>
        /// <param name="waitForEndStatePercentage">
        /// 0 by default. No waiting.
        /// Waiting for this progression (0.0-1.0) in the current state.
        /// State machine will be completed when the progression is reached.
        /// </param>
        /// <param name="endStateTagMatchType">Match type for the destination, additionally we can wait for the next state.</param>
        /// <returns>True is animation has been started successfully, false otherwise.</returns>
        public virtual bool Start(float value, PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
        {
            return this.Start(subPawns, value, allStepsCompleted, delay, allowReset, waitForEndStatePercentage, endStateTagMatchType);
        }

        /// <summary>
        /// Animator's state machine on Bool or Trigger type.
        /// </summary>
        /// <param name="value">State to set.</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <param name="delay">Must a random delay be used at the beginning ?</param>
        /// <param name="allowReset">Can the state machine be start while it is already running ?</param>
        /// <param name="waitForEndStatePercentage">
        /// 0 by default. No waiting.
        /// Waiting for this progression (0.0-1.0) in the current state.
        /// State machine will be completed when the progression is reached.
        /// </param>
        /// <param name="endStateTagMatchType">Match type for the destination, additionally we can wait for the next state.</param>
        /// <returns>True is animation has been started successfully, false otherwise.</returns>
        public virtual bool Start(bool value, PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
        {
            // Booleans and triggers are stored as 1 or 0, matching GetValue.
            return this.Start(subPawns, value ? 1 : 0, allStepsCompleted, delay, allowReset, waitForEndStatePercentage, endStateTagMatchType);
        }

        /// <summary>
        /// Animator's state machine on Bool or Trigger type.
        /// </summary>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <param name="delay">Must a random delay be used at the beginning ?</param>
        /// <param name="allowReset">Can the state machine be start while it is already running ?</param>
        /// <param name="waitForEndStatePercentage">
        /// 0 by default. No waiting.
        /// Waiting for this progression (0.0-1.0) in the current state.
        /// State machine will be completed when the progression is reached.
        /// </param>
        /// <param name="endStateTagMatchType">Match type for the destination, additionally we can wait for the next state.</param>
        /// <returns>True is animation has been started successfully, false otherwise.</returns>
        public virtual bool Start(PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
        {
            // Without a value, 1 is used, as for true or a trigger.
            return this.Start(subPawns, 1.0f, allStepsCompleted, delay, allowReset, waitForEndStatePercentage, endStateTagMatchType);
        }

        /// <summary>
        /// Stops the state machine.
        /// </summary>
        public override void Stop()
        {
            // A stopped or never-started machine has no sub pawns yet, so they are taken from the
            // owner to reset the parameter.
            if ((this.subPawns == null) || !this.IsRunning)
            {
                this.SetSubPawns(this.ownerPawn.SubPawns, this.requiredCapability);
            }
            // The parameter goes back to 0, whatever value was set.
            this.SetAnimationValue(this.variableID, 0, this.variableType, this.requiredCapability, true);

            base.Stop();
        }


        /// <summary>
        /// Hashcode and variable usage for debug purpose.
        /// </summary>
        public override string ToString()
        {
            // ParametersNameByHash must contain variableID.
            string result = string.Format("'{0}' state machine of '{1}'", AnimationVariableNames.ParametersNameByHash[variableID], ownerPawn);
            if (this.IsRunning) { result += " / " + variableValue.ToString(); }
            return result;
        }

        /// <summary>
        /// Returns true when there are no idPairs, since no start state is required.
        /// </summary>
        public bool IsAnyAnimatorOnStateToStart(PresentationSubPawn[] subPawns)
        {
            if (this.idPairs != null)
            {
                for (int pairIndex = 0; pairIndex < idPairsCount; pairIndex++)
                {
                    for (int startIDIndex = (idPairs[pairIndex].StartIDs?.Length ?? 0) - 1; startIDIndex >= 0; startIDIndex--)
                    {
                        for (int subPawnIndex = subPawns.Length - 1; subPawnIndex >= 0; subPawnIndex--)
                        {
                            // Sub pawns without the required capability are ignored.
                            if ((subPawns[subPawnIndex].AnimationCapabilities & this.requiredCapability) == this.requiredCapability
                                && PresentationPawn.DoesAnimatorHaveStateID(subPawns[subPawnIndex].PawnAnimator, idPairs[pairIndex].StartIDs[startIDIndex], this.startStateTagMatchType, true))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Every start ID of every pair must match the same capable sub pawn, so several start IDs
        /// can only all pass if each animator matches all of them.
        /// </summary>
        public bool IsAllAnimatorOnStateToStart(PresentationSubPawn[] subPawns)
        {
            if (this.idPairs != null)
            {
                for (int subPawnIndex = subPawns.Length - 1; subPawnIndex >= 0; subPawnIndex--)
                {
                    if ((subPawns[subPawnIndex].AnimationCapabilities & this.requiredCapability) == this.requiredCapability)
                    {
                        for (int pairIndex = 0; pairIndex < idPairsCount; pairIndex++)
                        {
                            for (int startIDIndex = (idPairs[pairIndex].StartIDs?.Length ?? 0) - 1; startIDIndex >= 0; startIDIndex--)
                            {
                                // Uses CurrentState here, not startStateTagMatchType, unlike the
                                // any-variant.
                                if (!PresentationPawn.DoesAnimatorHaveStateID(subPawns[subPawnIndex].PawnAnimator, idPairs[pairIndex].StartIDs[startIDIndex], TagMatchType.CurrentState, true))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return true;
        }

        public override void Clear(bool clearDelegates = true)
        {
            // A value of -1 marks no pair found; StepWaitingEndCompletion uses
            // destinationPairIndex >= 0 as a guard.
            this.startPairIndex = -1;
            this.startPairIDIndex = -1;
            this.destinationPairIndex = -1;

            base.Clear(clearDelegates);
        }

        protected static float GetValue(PawnAnimator animator, int variableID, VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.Int: return animator.GetInteger(variableID);
                case VariableType.Float: return animator.GetFloat(variableID);
                case VariableType.Bool:
                // Triggers are read with GetBool, which reports a trigger that has not fired yet
                // as 1.
                case VariableType.Trigger: return animator.GetBool(variableID) ? 1.0f : 0.0f;
            }
            // An unknown type reads as 0.
            return 0;
        }

        /// <summary>
        /// Step waiting start.
        /// Without idPairs, the animation value is set immediately.
        /// Otherwise waits for any animator to be on one of the start states before setting it.
        /// </summary>
        /// <param name="fsm">The state machine.</param>
        /// <param name="isFirstRun">Is first run ?</param>
        /// <returns>True to continued, false to wait for next run.</returns>
        protected static bool StepWaitingStart(SimpleAnimationStateMachine fsm, bool isFirstRun)
        {
            if (fsm.idPairs != null)
            {
                bool startStateFound = false;
                for (int pairIndex = 0; pairIndex < fsm.idPairsCount; pairIndex++)
                {
                    // Later start IDs are tested first; the break leaves only this pair's loop, so
                    // a later pair can overwrite an earlier match.
                    for (int startIDIndex = (fsm.idPairs[pairIndex].StartIDs?.Length ?? 0) - 1; startIDIndex >= 0; startIDIndex--)
                    {
                        if (fsm.IsAnyAnimatorOnState(fsm.idPairs[pairIndex].StartIDs[startIDIndex], isFirstRun, fsm.startStateTagMatchType, true))
                        {
                            startStateFound = true;
                            fsm.startPairIndex = pairIndex;
                            fsm.startPairIDIndex = startIDIndex;
                            break;
                        }
                    }
                }

                if (!startStateFound)
                {
                    return false;
                }
            }

            // The value is set only once a start state is found, so the animator transition leaves
            // from the intended state.
            fsm.SetAnimationValue();

            return true;
        }

        /// <summary>
        /// Step waiting end.
        /// </summary>
        /// <param name="fsm">The state machine.</param>
        /// <param name="isFirstRun">Is first run ?</param>
        /// <returns>True to continued, false to wait for next run.</returns>
        protected static bool StepWaitingEnd(SimpleAnimationStateMachine fsm, bool isFirstRun)
        {
            if (fsm.idPairs != null)
            {
                // startPairIndex must have been set by StepWaitingStart; StepWaitingStart only
                // passes with idPairs once a start state is found.
                ref AnimationIDsPair currentPair = ref fsm.idPairs[fsm.startPairIndex];
                if (currentPair.DestinationIDs == null)
                {
                    return true;
                }

                // The search runs from the last destination ID; the first one that matches is
                // recorded.
                int destinationIDsIndex = currentPair.DestinationIDs.Length - 1;
                for (; destinationIDsIndex >= 0; destinationIDsIndex--)
                {
                    bool allAnimatorsOnState;
                    // The any-sub-pawn mode lets one animator end the wait; otherwise all must
                    // agree.
                    if (fsm.isStepWaitingEndAnySubPawn)
                    {
                        allAnimatorsOnState = fsm.IsAnyAnimatorOnState(currentPair.DestinationIDs[destinationIDsIndex], isFirstRun, fsm.endStateTagMatchType, true);
                    }
                    else
                    {
                        allAnimatorsOnState = fsm.AreAllAnimatorsOnState(currentPair.DestinationIDs[destinationIDsIndex], isFirstRun, fsm.endStateTagMatchType, PawnAnimationCapability.None, true);
                    }

                    if (allAnimatorsOnState)
                    {
                        fsm.destinationPairIndex = destinationIDsIndex;
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Step waiting end completion.
        /// </summary>
        /// <param name="fsm">The state machine.</param>
        /// <param name="isFirstRun">Is first run ?</param>
        /// <returns>True to continued, false to wait for next run.</returns>
        protected static bool StepWaitingEndCompletion(SimpleAnimationStateMachine fsm, bool isFirstRun)
        {
            // The wait is skipped when the percentage is 0 or no destination was recorded, for
            // example without idPairs.
            if ((fsm.waitForEndStatePercentage > 0) && (fsm.destinationPairIndex >= 0))
            {
                int endStateID = fsm.idPairs[fsm.startPairIndex].DestinationIDs[fsm.destinationPairIndex];

                PawnAnimator pawnAnimator = fsm.GetAnimatorOnState(endStateID, isFirstRun, TagMatchType.CurrentState, true, true);
                // A missing animator counts as done so the machine cannot hang after the state was
                // left. The normalized time can exceed 1 on looping states.
                if ((pawnAnimator == null) || (pawnAnimator.GetCurrentStateNormalizeTime() >= fsm.waitForEndStatePercentage))
                {
                    if (PresentationPawn.RecordPawnAnimationTimeline) { fsm.ownerPawn.RecordAnimationEvent(AnimationEventType.WaitEnd, string.Format(EventTypeWaitNameFormat, AnimationVariableNames.ParametersNameByHash[endStateID], fsm)); }

                    return true;
                }

                return false;
            }

            return true;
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
        /// Animator's state machine on Int/Float/Bool types.
        /// </summary>
        /// <param name="value">Variable value to set.</param>
        /// <param name="subPawns">Sub pawns to use.</param>
        /// <param name="allStepsCompleted">Delegate called when state machine is completed</param>
        /// <param name="delay">Must a random delay be used at the beginning ?</param>
        /// <param name="allowReset">Can the state machine be start while it is already running ?</param>
        /// <param name="waitForEndStatePercentage">
        /// 0 by default. No waiting.
        /// Waiting for this progression (0.0-1.0) in the current state.
        /// State machine will be completed when the progression is reached.
        /// </param>
        /// <param name="endStateTagMatchType">Match type for the destination, additionally we can wait for the next state.</param>
        /// <returns>True is animation has been started successfully, false otherwise.</returns>
        protected virtual bool Start(PresentationSubPawn[] subPawns, float value, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
        {
            this.isResetAllowed = allowReset;
            this.endStateTagMatchType = endStateTagMatchType;

            bool startNecessary = this.IsStartNecessary(subPawns, this.variableType, value);
            // A running machine already heading to the same value just gains the callback.
            if (!startNecessary && this.IsRunning)
            {
                this.AddAllStepsCompletedDelegate(allStepsCompleted);
            }
            else
            {
                //State machine not necessary but we need to call delegate
                if (!startNecessary)
                {
                    // The callback runs right away when nothing needs to change. In that case the
                    // delay and value are not stored.
                    if (allStepsCompleted != null) { allStepsCompleted(ownerPawn); }    //Default AddAllStepsCompletedDelegate does too much otherwise
                    return true;
                }

                // A second start while running fails unless allowReset was passed to this call.
                if (!this.IsStartAllowed())
                {
                    Cyrotor.Diagnostics.LogError(string.Format("Animation FSM of '{0}' is already running for '{1}'", AnimationVariableNames.ParametersNameByHash[variableID], ownerPawn));
                    return false;
                }
            }

            this.variableValue = value;
            this.waitForEndStatePercentage = waitForEndStatePercentage;

            // When no delay is computed, float.MaxValue from GetDelayDuration would hold
            // StepWaitingDelay indefinitely.
            this.delayDuration = delay ? this.GetDelayDuration() : 0;
            if (startNecessary)
            {
                this.StartFSM(subPawns, allStepsCompleted);
            }

            return true;
        }

        protected virtual float GetDelayDuration()
        {
            if (ownerPawn != null && ownerPawn.PresentationUnit != null && ownerPawn.IsLoaded)
            {
                return ownerPawn.PresentationUnit.GetAnimationRandomDelay();
            }
            // An unloaded pawn, or one without a unit, gets an endless delay.
            return float.MaxValue;
        }

        protected virtual void SetAnimationValue()
        {
            this.SetAnimationValue(variableID, this.variableValue, this.variableType, PawnAnimationCapability.None, true);
        }

        protected override void OnAllStepsCompleted()
        {
            base.OnAllStepsCompleted();

            // delayDuration is a random value, since the machine has been finished, the next start must get a fresh delay value.
            if (this.delayDuration != 0)
            {
                this.delayDuration = GetDelayDuration();
            }
        }

        protected virtual bool IsStartNecessary(PresentationSubPawn[] subPawns, VariableType variableType, float newVariableValue)
        {
            bool startNecessary = false;

            if ((this.ownerPawn.AnimationCapabilitiesAny & this.requiredCapability) == this.requiredCapability)
            {
                // If machine is currently running, we only test subPawns have defined variable to wanted value.
                // Prevents cas when "a new machine is requested to set '5' as value when running machine is also requested to set '5' as value"
                if (this.IsRunning && this.variableValue == newVariableValue)
                {
                    startNecessary = false;
                }
                else
                {
                    for (int subPawnIndex = subPawns.Length - 1; subPawnIndex >= 0; subPawnIndex--)
                    {
                        PresentationSubPawn subPawn = subPawns[subPawnIndex];
                        // Any capable sub pawn whose current value differs, compared as exact
                        // floats, requires a start.
                        if ((subPawn != null)
                            && ((subPawn.AnimationCapabilities & this.requiredCapability) == this.requiredCapability)
                            && (GetValue(subPawn.PawnAnimator, this.variableID, this.variableType) != newVariableValue))
                        {
                            startNecessary = true;
                            break;
                        }
                    }
                }
            }

            return startNecessary;
        }

        protected virtual bool IsStartAllowed()
        {
            return !this.IsRunning || this.isResetAllowed;
        }
    }
}
