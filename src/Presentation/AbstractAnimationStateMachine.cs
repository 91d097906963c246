/*
 * Runs a step-based animation state machine over a pawn's sub-pawns; subclasses supply the steps
 * through GetStepCount and CallStep. StartFSM keeps only the sub-pawns that have the required
 * capability, increments RequestID, registers a completion callback and runs steps at once. On
 * later frames Update calls UpdateFSM, which keeps calling CallStep in the same frame until a step
 * reports it is not done. When the index passes the last step, OnAllStepsCompleted either stops
 * the machine or rewinds it (looping), then calls a snapshot of the completion callbacks. Helpers
 * let steps wait on a scaled delay or on animator states, and set animator parameters on every
 * matching sub-pawn.
 */
using System.Collections.Generic;

using UnityEngine;

using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
    public abstract class AbstractAnimationStateMachine
    {

        /// <summary>
        /// Label for wait events: the animator parameter name for the state hash, then this
        /// machine's ToString.
        /// </summary>
        public const string EventTypeWaitNameFormat = "{0} ({1})";

        public bool IsRunning;
        public bool DoesLoop;

        /// <summary>
        /// Incremented by each StartFSM that finds eligible sub-pawns, so the first such start
        /// returns 0.
        /// </summary>
        public int RequestID = -1;

        protected PresentationPawn      ownerPawn;
        protected PresentationSubPawn[] subPawns;
        /// <summary>
        /// Number of eligible entries packed at the front of subPawns; entries after them are null.
        /// </summary>
        protected int                   subPawnsCount;

        protected bool          wasAlreadyRunningBefore;
        /// <summary>
        /// Lets Update skip the frame in which StartFSM ran, because StartFSM has already advanced
        /// the steps in that frame.
        /// </summary>
        private int             frameStarted;
        /// <summary>
        /// A value of -1 means no delay is being timed; StepWaitingDelay arms it at 0 and resets it
        /// to -1 when done.
        /// </summary>
        protected float         timer = -1;
        protected float         delayDuration;
        protected bool          useCustomTimescale = true;
        protected bool          updateAfterDeath;

        protected PawnAnimationCapability   requiredCapability;

        protected List<PawnActionComplete>  allStepsCompletedDelegates;
        /// <summary>
        /// Scratch list reused by OnAllStepsCompleted to call a copy of the callbacks.
        /// </summary>
        protected List<PawnActionComplete>  workingDelegates;

        protected int   stepsCount;
        /// <summary>
        /// A value of -1 means not started or finished; Update does nothing while it stays there.
        /// </summary>
        protected int   stepIndex = -1;

        public AbstractAnimationStateMachine(PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0, bool updateAfterDeath = false)
        {
            this.ownerPawn = ownerPawn;
            this.requiredCapability = requiredCapability;
            this.updateAfterDeath = updateAfterDeath;

            // GetStepCount is virtual and runs here, before the derived constructor body, so an
            // override must not rely on fields that body sets.
            stepsCount = GetStepCount();
        }

        /// <summary>
        /// Clear the current FSM if needed
        /// </summary>
        public virtual void Clear(bool clearDelegates = true)
        {
            // A looping machine keeps its completion callbacks so they fire again on the next
            // pass.
            if (clearDelegates && !DoesLoop && allStepsCompletedDelegates != null)
            {
                allStepsCompletedDelegates.Clear();
            }
            timer = -1;
            wasAlreadyRunningBefore = false;
        }

        /// <summary>
        /// Stop the fsm
        /// </summary>
        public virtual void Stop()
        {
            // With DoesLoop set, OnAllStepsCompleted rewinds to step 0 and fires the callbacks
            // instead of clearing IsRunning.
            if (IsRunning)
            {
                OnAllStepsCompleted();
            }
        }

        /// <summary>
        /// Drops the references to the pawn, the sub-pawns and both callback lists.
        /// </summary>
        public virtual void Release()
        {
            this.ownerPawn = null;
            this.subPawns = null;
            this.allStepsCompletedDelegates = null;
            this.workingDelegates = null;
        }

        public virtual void Update()
        {
            if (stepIndex < 0)
            {
                return;
            }
            if (frameStarted == Time.frameCount)
            {
                return;
            }
            // A dead pawn freezes the machine on its current step unless updateAfterDeath was
            // passed to the constructor.
            if (ownerPawn.IsDead && !updateAfterDeath)
            {
                return;
            }
            UpdateFSM();
        }

        public virtual void AddAllStepsCompletedDelegate(PawnActionComplete action)
        {
            // Null callbacks are ignored, so every stored entry can be invoked without a check.
            if (action == null)
            {
                return;
            }
            if (allStepsCompletedDelegates == null)
            {
                allStepsCompletedDelegates = new List<PawnActionComplete>();
            }
            allStepsCompletedDelegates.Add(action);
        }

        public void RemoveDelegate(PawnActionComplete action)
        {
            // Removes the first matching entry only; a callback added twice stays registered once.
            allStepsCompletedDelegates.Remove(action);
        }

        public int GetStepIndex()
        {
            return stepIndex;
        }

        public bool IsOnLastStep()
        {
            // With stepsCount 3, this is true only while stepIndex is 2.
            return stepIndex == stepsCount - 1;
        }

        /// <summary>
        /// The first call only arms the timer at 0 and returns false, so timing starts on the
        /// following frame. Example: delayDuration 0.5, timescale 2 and deltaTime 0.1 add 0.2 per
        /// call, giving 0.2, 0.4, 0.6, so it returns true on the third call after arming and resets
        /// the timer to -1. A duration of zero or less passes at once.
        /// </summary>
        protected static bool StepWaitingDelay(AbstractAnimationStateMachine fsm, bool isFirstRun)
        {
            if (fsm.delayDuration <= 0f)
            {
                return true;
            }
            if (fsm.timer < 0f)
            {
                fsm.timer = 0f;
                return false;
            }
            if (fsm.useCustomTimescale)
            {
                // The frame time is scaled by the timescale of the owner's presentation entity
                // holder, so the delay speeds up or slows down with it.
                fsm.timer += Time.deltaTime * fsm.ownerPawn.PresentationUnit.PresentationEntityHolder.GetTimescale();
            }
            else
            {
                fsm.timer += Time.deltaTime;
            }
            if (fsm.timer < fsm.delayDuration)
            {
                return false;
            }
            fsm.timer = -1f;
            return true;
        }

        /// <summary>
        /// Returns the animator of the first eligible sub-pawn that is in the state, or null.
        /// StateID 0 stands for no state and returns null. WaitStart is recorded only on a step's
        /// first run, and WaitEnd is recorded when a match is found.
        /// </summary>
        protected PawnAnimator GetAnimatorOnState(int stateID, bool isFirstRun, TagMatchType type = TagMatchType.CurrentState, bool idIsTag = true, bool silent = false)
        {
            if (stateID == 0)
            {
                return null;
            }
            if (isFirstRun && !silent && PresentationPawn.RecordPawnAnimationTimeline)
            {
                ownerPawn.RecordAnimationEvent(AnimationEventType.WaitStart, string.Format(EventTypeWaitNameFormat, AnimationVariableNames.ParametersNameByHash[stateID], this));
            }
            for (int i = 0; i < subPawnsCount; i++)
            {
                PawnAnimator pawnAnimator = subPawns[i].PawnAnimator;
                if (PresentationPawn.DoesAnimatorHaveStateID(pawnAnimator, stateID, type, idIsTag))
                {
                    if (!silent && PresentationPawn.RecordPawnAnimationTimeline)
                    {
                        ownerPawn.RecordAnimationEvent(AnimationEventType.WaitEnd, string.Format(EventTypeWaitNameFormat, AnimationVariableNames.ParametersNameByHash[stateID], this));
                    }
                    return pawnAnimator;
                }
            }
            return null;
        }

        protected PawnAnimator GetAnyAnimatorOnState(int stateID, bool isFirstRun, TagMatchType type = TagMatchType.CurrentState, bool idIsTag = true)
        {
            return GetAnimatorOnState(stateID, isFirstRun, type, idIsTag);
        }

        protected bool IsAnyAnimatorOnState(int stateID, bool isFirstRun, TagMatchType type = TagMatchType.CurrentState, bool idIsTag = true)
        {
            // Unlike GetAnimatorOnState, stateID 0 counts as satisfied here.
            return stateID == 0 || GetAnimatorOnState(stateID, isFirstRun, type, idIsTag) != null;
        }

        /// <summary>
        /// Only sub-pawns that have every bit of capability are checked. The default of 0 matches
        /// all of them, because x &amp; 0 == 0. WaitEnd is recorded on every successful call, not
        /// only on the first run.
        /// </summary>
        protected bool AreAllAnimatorsOnState(int stateID, bool isFirstRun, TagMatchType type = TagMatchType.CurrentState, PawnAnimationCapability capability = (PawnAnimationCapability) 0, bool idIsTag = true)
        {
            if (stateID == 0)
            {
                return true;
            }
            if (isFirstRun && PresentationPawn.RecordPawnAnimationTimeline)
            {
                ownerPawn.RecordAnimationEvent(AnimationEventType.WaitStart, string.Format(EventTypeWaitNameFormat, AnimationVariableNames.ParametersNameByHash[stateID], this));
            }
            for (int i = 0; i < subPawnsCount; i++)
            {
                if ((subPawns[i].AnimationCapabilities & capability) == capability && !PresentationPawn.DoesAnimatorHaveStateID(subPawns[i].PawnAnimator, stateID, type, idIsTag))
                {
                    return false;
                }
            }
            if (PresentationPawn.RecordPawnAnimationTimeline)
            {
                ownerPawn.RecordAnimationEvent(AnimationEventType.WaitEnd, string.Format(EventTypeWaitNameFormat, AnimationVariableNames.ParametersNameByHash[stateID], this));
            }
            return true;
        }

        /// <summary>
        /// Writes one parameter to each eligible sub-pawn's animator. Null animators and sub-pawns
        /// missing the capability bits are skipped. Bool and Trigger read as true only for exactly
        /// 1f.
        /// </summary>
        protected virtual void SetAnimationValue(int variableID, float variableValue, VariableType variableType, PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0, bool recordEvent = true)
        {
            for (int i = 0; i < subPawnsCount; i++)
            {
                PawnAnimator pawnAnimator = subPawns[i].PawnAnimator;
                if (pawnAnimator == null || (subPawns[i].AnimationCapabilities & requiredCapability) != requiredCapability)
                {
                    continue;
                }
                switch (variableType)
                {
                case VariableType.Bool:
                    ownerPawn.SetAnimationBool(pawnAnimator, variableID, variableValue == 1f, recordEvent);
                    break;
                case VariableType.Int:
                    // The cast truncates toward zero, so 2.7f becomes 2 and -2.7f becomes -2.
                    ownerPawn.SetAnimationInt(pawnAnimator, variableID, (int)variableValue, recordEvent);
                    break;
                case VariableType.Float:
                    ownerPawn.SetAnimationFloat(pawnAnimator, variableID, variableValue, recordEvent);
                    break;
                case VariableType.Trigger:
                    ownerPawn.SetAnimationTrigger(pawnAnimator, variableID, variableValue == 1f, recordEvent);
                    break;
                default:
                    // The log shows the value, not the unknown variable type.
                    Cyrotor.Diagnostics.LogError("Unknown value: " + variableValue.ToString());
                    break;
                }
            }
        }

        protected virtual void SetAnimationValue(int variableID, float variableValue, PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0, bool recordEvent = true)
        {
            this.SetAnimationValue(variableID, variableValue, VariableType.Float, requiredCapability, recordEvent);
        }

        protected virtual void SetAnimationValue(int variableID, int variableValue, PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0, bool recordEvent = true)
        {
            this.SetAnimationValue(variableID, (float)variableValue, VariableType.Int, requiredCapability, recordEvent);
        }

        protected virtual void SetAnimationValue(int variableID, bool variableValue, VariableType variableType, PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0, bool recordEvent = true)
        {
            // Maps the bool to 1f or 0f, which the float overload's == 1f test turns back into the
            // bool.
            this.SetAnimationValue(variableID, variableValue ? 1f : 0f, variableType, requiredCapability, recordEvent);
        }

        /// <summary>
        /// The CallStep argument means "first run of this step". The first call uses isFirstRun.
        /// After a step completes, stepDone is true, so the next step is called as a first run in
        /// the same frame. A step that returns false ends the loop and is called again from Update
        /// with false.
        /// </summary>
        protected virtual void UpdateFSM(bool isFirstRun = false)
        {
            bool stepDone = isFirstRun;
            int loopCount = -1;
            do
            {
                stepDone = CallStep(stepIndex, stepDone);
                if (!stepDone)
                {
                    // Jumps to the while test, which is false here, so the loop exits until the
                    // next Update.
                    continue;
                }
                stepIndex++;
                if (stepIndex >= stepsCount)
                {
                    OnAllStepsCompleted();
                    // After a rewind, a looping machine starts again from step 0 in this same
                    // call, unless the pawn is no longer loaded.
                    if (!DoesLoop || !ownerPawn.IsLoaded)
                    {
                        break;
                    }
                }
                loopCount++;
                // Stops after the 101st completed step in one call, for example a loop whose steps
                // all finish at once. loopCount goes -1, 0, …, 100.
                if (loopCount >= 100)
                {
                    Cyrotor.Diagnostics.LogError("Infinite loop in " + this);
                    return;
                }
            }
            while (stepDone && ownerPawn.IsLoaded);
        }

        protected abstract int   GetStepCount();
        /// <summary>
        /// Returns true when step index has finished its work; isFirstRun is true on the first call
        /// for that step.
        /// </summary>
        protected abstract bool CallStep(int index, bool isFirstRun);

        /// <summary>
        /// Start this FSM from the beginning
        /// Current frame will be skipped
        /// </summary>
        protected virtual int StartFSM(PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null)
        {
            this.SetSubPawns(subPawns, this.requiredCapability);
            if (this.subPawnsCount == 0)
            {
                if (allStepsCompleted != null)
                {
                    allStepsCompleted(ownerPawn);
                }
                return 0;
            }
            frameStarted = Time.frameCount;
            // Records whether this start interrupted a run that was already in progress.
            wasAlreadyRunningBefore = IsRunning;
            RequestID++;
            // The callback is registered before the steps run, so if every step finishes inside
            // UpdateFSM(true) it fires before StartFSM returns.
            AddAllStepsCompletedDelegate(allStepsCompleted);
            if (PresentationPawn.RecordPawnAnimationTimeline)
            {
                ownerPawn.RecordAnimationEvent(AnimationEventType.StartFSM, this);
            }
            stepIndex = 0;
            IsRunning = true;
            UpdateFSM(true);
            return RequestID;
        }

        /// <summary>
        /// Packs the non-null sub-pawns that have all the capability bits into the front of the
        /// reused buffer and nulls the rest. Example: [null, B, C lacking bits] becomes [B, null,
        /// null] with count 1.
        /// </summary>
        protected virtual void SetSubPawns(PresentationSubPawn[] subPawns, PawnAnimationCapability requiredCapability)
        {
            if (this.subPawns == null)
            {
                // The buffer is sized once from the owner pawn's sub-pawn count and reused by
                // later starts.
                this.subPawns = new PresentationSubPawn[ownerPawn.SubPawns.Length];
            }
            // Holds the length of the incoming array, which bounds both the packing loop and the
            // clearing loop.
            int prevSubPawnsCount = subPawns.Length;
            this.subPawnsCount = 0;
            for (int i = 0; i < prevSubPawnsCount; i++)
            {
                PresentationSubPawn subPawn = subPawns[i];
                if (subPawn != null && (subPawn.AnimationCapabilities & requiredCapability) == requiredCapability)
                {
                    this.subPawns[this.subPawnsCount] = subPawn;
                    this.subPawnsCount++;
                }
            }
            for (int j = this.subPawnsCount; j < prevSubPawnsCount; j++)
            {
                this.subPawns[j] = null;
            }
        }

        /// <summary>
        /// Stops or rewinds the machine, then fires the registered callbacks once.
        /// </summary>
        protected virtual void OnAllStepsCompleted()
        {
            if (!DoesLoop)
            {
                stepIndex = -1;
                IsRunning = false;
                if (PresentationPawn.RecordPawnAnimationTimeline)
                {
                    ownerPawn.RecordAnimationEvent(AnimationEventType.EndFSM, this);
                }
            }
            else
            {
                stepIndex = 0;
            }
            if (allStepsCompletedDelegates != null && allStepsCompletedDelegates.Count > 0)
            {
                if (workingDelegates == null)
                {
                    workingDelegates = new List<PawnActionComplete>(4);
                }
                workingDelegates.Clear();
                // The callbacks are copied and the live list is cleared before any are called. A
                // callback that registers a new one, for example by restarting this machine, keeps
                // it for the next completion and does not change the list being walked.
                workingDelegates.AddRange(allStepsCompletedDelegates);
                allStepsCompletedDelegates.Clear();
                for (int i = 0; i < workingDelegates.Count; i++)
                {
                    workingDelegates[i](ownerPawn);
                }
                workingDelegates.Clear();
            }
            // Clear runs only when no callback registered a new one, so a restart made from a
            // callback keeps its fresh state.
            if (allStepsCompletedDelegates == null || allStepsCompletedDelegates.Count <= 0)
            {
                Clear();
            }
        }
    }
}
