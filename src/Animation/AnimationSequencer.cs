/*
 * Runs animator-controller style state machines in code. Each pooled AnimationInput holds one
 * entity's controller binding, parameter values, current state, pending destination state, their
 * times and loop counts, and a transition timer. Initialize must fill the shared controller and
 * override tables before SetAnimator binds an input and resets it to its entry state.
 * UpdateAnimation or SimulateOneFrameFor then advances times, wraps or clamps loops, refreshes
 * blend-tree durations, finishes blends and evaluates any-state and per-state transitions, while
 * Play, CrossFade and the parameter setters change the same record from outside. FillOutputFrom
 * walks the record and any nested blend trees to produce weighted clips with normalized times, and
 * the 2D blend paths share a small stack of scratch weight buffers held on the instance.
 */
using System;
using System.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Graphics.Scene2D;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Runtime;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
    public class AnimationSequencer
    {
        /// <summary>
        /// Per-entity animation records, created with 100 as the pool argument. Each method below
        /// that takes an inputIndex indexes Container directly, so the index must be one returned
        /// by AllocateAnimationInput. The frame update skips any entry whose PoolAllocationIndex is
        /// negative.
        /// </summary>
        public AnimationInputPool AnimationInputs = new AnimationInputPool(100);

        /// <summary>
        /// Controller table shared by all inputs. An input's AnimatorControllerIndex is a position
        /// in this array, and index 0 is the fallback that SetAnimator uses when a guid matches
        /// nothing.
        /// </summary>
        public AnimatorController[] AllControllers;
        /// <summary>
        /// Override entries point to their base controller through AnimatorControllerIndex and
        /// supply OverrideClips. When an input has an override index, these clips replace the base
        /// controller's AllClips for duration and output lookups.
        /// </summary>
        public AnimatorOverrideController[] AllOverrideController;

        /// <summary>
        /// Stack of scratch weight buffers for 2D blend trees, with five slots. Each 2D blend node
        /// takes the next slot and releases it on the way out, so a nested 2D tree evaluated inside
        /// its parent's child loop gets its own buffer. Buffers only grow, so they are reused
        /// across frames.
        /// </summary>
        private WeightCollection[] weightCollections = new WeightCollection[5];

        /// <summary>
        /// Top of the weight-buffer stack. Every case that increments it also decrements it before
        /// leaving, so it is back to its starting value after each top-level blend evaluation.
        /// </summary>
        private int nextFreeWeightCollectionIndex = 0;

        private string animatorControllerCollectionGuid = "266cd96bded5e324984d22286120addc";

        public void Initialize()
        {
            // Both tables are filled from the shared collection. This must run before SetAnimator
            // or any update, because every controller, state and clip lookup below indexes these
            // arrays.
            var animatorControllerCollection = AnimatorControllerCollection.Instance();
            animatorControllerCollection.AnimatorControllers.CopyTo(ref AllControllers);
            animatorControllerCollection.OverrideControllers.CopyTo(ref AllOverrideController);
        }

        public void Release()
        {
            // After this, any call that reaches the controller tables fails until Initialize runs
            // again. Pooled inputs are not freed here.
            AllControllers = null;
            AllOverrideController = null;
        }

        /// <summary>
        /// Returns a pool index that the caller keeps and passes to every per-input method.
        /// SetAnimator must be called on it before it is updated or read.
        /// </summary>
        public int AllocateAnimationInput() { return AnimationInputs.Allocate(); }
        public void FreeAnimationInput(int index) { AnimationInputs.Free(index); }               

        /// <summary>
        /// Binds an input to a controller by guid, resets its parameters to the controller
        /// defaults, enters the default state machine through its entry transitions, and clears all
        /// timing and any pending blend.
        /// </summary>
        public void SetAnimator(int inputIndex, Framework.Guid animatorControllerGuid)
        {
            ref var input = ref AnimationInputs.Container[inputIndex];

            // Both indexes start negative so the checks below can tell whether a search matched.
            input.AnimatorControllerIndex = -1;
            input.AnimatorControllerOverrideIndex = -1;

            // Overrides are searched first. A matching override guid selects the override, for its
            // clips, and also its base controller, for states and parameters.
            for (int i = 0; i < AllOverrideController.Length; i++)
            {
                ref var overrideController = ref AllOverrideController[i];
                if (overrideController.UnityAnimatorOverrideControllerGuid == animatorControllerGuid)
                {
                    input.AnimatorControllerOverrideIndex = i;
                    input.AnimatorControllerIndex = overrideController.AnimatorControllerIndex;
                    break;
                }
            }

            // Reached only when no override matched. A plain controller match leaves
            // AnimatorControllerOverrideIndex at -1, so clip lookups use the controller's own
            // AllClips.
            if (input.AnimatorControllerIndex < 0)
            {
                for (int i = 0; i < AllControllers.Length; i++)
                {
                    if (AllControllers[i].AnimatorControllerGuid == animatorControllerGuid)
                    {
                        input.AnimatorControllerIndex = i;
                        break;
                    }
                }
            }

            // Fallback
            if (input.AnimatorControllerIndex < 0)
            {
                // An unknown guid binds controller 0 instead of failing. Callers cannot tell a
                // miss from a match by the return, since the method returns nothing.
                input.AnimatorControllerIndex = 0;
            }

            // From here on, every lookup uses the controller chosen above, so the parameter
            // buffer, entry state and duration all come from the same controller.
            ref var controller = ref AllControllers[input.AnimatorControllerIndex];
            int parameterValueCount = controller.AllParameters.Length;
            // The value buffer is only grown. For example, moving from a controller with 8
            // parameters to one with 5 keeps the 8-slot array, and only the first 5 slots are
            // overwritten with defaults below.
            if (input.ParameterValues == null || input.ParameterValues.Length < parameterValueCount)
            {
                Array.Resize(ref input.ParameterValues, parameterValueCount);
            }
            // Defaults are copied before the entry transitions are evaluated, so entry conditions
            // see the new controller's default values and not values left from the previous
            // binding.
            controller.AllDefaultParameterValues.CopyTo(input.ParameterValues, 0);

            ref var stateMachine = ref controller.AllStateMachines[0]; // Pick the default statemachine index (always the first)
            // Entry transitions may recurse into sub-state machines. Any trigger they consume is
            // zeroed on the freshly reset parameters.
            input.CurrentStateIndex = GetStateIndexBasedOnEntryTransitions(ref controller, ref input, ref stateMachine);
            input.CurrentStateLoopCount = 0;
            input.CurrentStateTime = 0;
            // The duration is computed only after the controller, override and state index are
            // set, because it reads the clip array those indexes select. A blend-tree state also
            // starts its 10-frame refresh countdown here.
            UpdateStateDuration(ref input, ref controller.AllStates[input.CurrentStateIndex], out input.CurrentStateDuration, out input.CurrentDurationNextUpdateFrame);

            // Reset these value to force detection of change on next update
            input.PreviousFrameCurrentStateLoopCount = 0;
            // With the previous-frame duration at 0, CheckTransitions keeps the source normalized
            // time at 0 on the next update. An exit-time threshold reached during that first
            // update is therefore seen as crossed.
            input.PreviousFrameCurrentStateTime = 0;
            input.PreviousFrameCurrentStateDuration = 0f;

            // A destination from the previous controller cannot apply to this one
            input.DestinationStateIndex = -1;
            input.DestinationStateLoopCount = 0;
            input.DestinationStateTime = 0;
            input.DestinationStateDuration = 0f;
            // -1 disables the destination duration countdown in the frame update until a new blend
            // sets it.
            input.DestinationDurationNextUpdateFrame = -1;
            input.TransitionTime = 0f;
            input.TransitionDuration = 0f;
            input.PreviousFrameDestinationStateLoopCount = 0;
            input.PreviousFrameDestinationStateTime = 0;
            input.PreviousFrameDestinationStateDuration = 0f;
        }

        /// <summary>
        /// Per-frame driver using Unity's frame delta. Every pool slot is visited, and free ones
        /// are skipped.
        /// </summary>
        public void UpdateAnimation()
        {
            var deltaTime = UnityEngine.Time.deltaTime;
            for (int i = 0; i < AnimationInputs.Container.Length; i++)
            {
                ref var animationInput = ref AnimationInputs.Container[i];
                // A negative PoolAllocationIndex marks a free slot. Its stale data is never
                // advanced.
                if (animationInput.PoolAllocationIndex >= 0)
                {
                    UpdateAnimation(ref animationInput, deltaTime);
                }
            }
        }

        /// <summary>
        /// Normally used by the designer to simulate animation changes
        /// </summary>
        public void SimulateOneFrameFor(int inputIndex, float deltaTime)
        {
            // Same single-record step as the frame update, but with a delta chosen by the caller
            // instead of Time.deltaTime.
            ref var animationInput = ref AnimationInputs.Container[inputIndex];

            // Simulating a freed index does nothing, rather than advancing leftover data.
            if (animationInput.PoolAllocationIndex >= 0)
            {
                UpdateAnimation(ref animationInput, deltaTime);
            }
        }

        /// <summary>
        /// Jumps straight to a state without blending. The normalized start is scaled by the new
        /// state's duration: for example, 0.5 on a 2 s clip gives CurrentStateTime 1 s. An unknown
        /// hash leaves the input unchanged.
        /// </summary>
        public void Play(int inputIndex, int stateFullPathHash, int layer, float normalizedTime = 0.0f)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];
            // The lookup matches the given hash against StateNameHash within the bound controller
            // only.
            var newStateIndex = GetStateIndexInController(animationInput.AnimatorControllerIndex, stateFullPathHash);
            if(newStateIndex < 0)
            {
                return;
            }
            ref var state = ref AllControllers[animationInput.AnimatorControllerIndex].AllStates[newStateIndex];
            UpdateStateDuration(ref animationInput, ref state, out animationInput.CurrentStateDuration, out animationInput.CurrentDurationNextUpdateFrame);
            animationInput.CurrentStateIndex = newStateIndex;
            // The duration must be computed first because the start time is derived from it.
            animationInput.CurrentStateTime = normalizedTime * animationInput.CurrentStateDuration;
            animationInput.CurrentStateLoopCount = 0;
            // Redundant: A destination state has to be cancelled since we are playing another state !
            animationInput.DestinationStateIndex = -1;
            // Loop count and time are cleared together with the index, so a later CrossFade or
            // transition starts its destination from a clean record.
            animationInput.DestinationStateLoopCount = 0;
            animationInput.DestinationStateTime = 0;
            animationInput.DestinationStateDuration = 0f;

            // Reset these value to force detection of change on next update
            animationInput.PreviousFrameCurrentStateLoopCount = 0;
            animationInput.PreviousFrameCurrentStateTime = 0;
            animationInput.PreviousFrameCurrentStateDuration = 0f;
            animationInput.PreviousFrameDestinationStateLoopCount = 0;
            animationInput.PreviousFrameDestinationStateTime = 0;
            animationInput.PreviousFrameDestinationStateDuration = 0f;
        }

        /// <summary>
        /// Starts a blend from the current state to the named state, beginning the destination at
        /// time 0. The current state keeps playing underneath until the frame update promotes the
        /// destination. An unknown hash is ignored.
        /// </summary>
        public void CrossFade(int inputIndex, int stateHash, float normalizedTransitionDuration, int layer)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];
            var newStateIndex = GetStateIndexInController(animationInput.AnimatorControllerIndex, stateHash);
            if (newStateIndex < 0)
            {
                return;
            }
            ref var controller = ref AllControllers[animationInput.AnimatorControllerIndex];
            ref var currentState = ref controller.AllStates[animationInput.CurrentStateIndex];
            ref var destinationState = ref controller.AllStates[newStateIndex];

            animationInput.DestinationStateIndex = newStateIndex;
            animationInput.DestinationStateTime = 0f;
            // The destination's duration is needed now, because the blend length below is a
            // fraction of it.
            UpdateStateDuration(ref animationInput, ref destinationState, out animationInput.DestinationStateDuration, out animationInput.DestinationDurationNextUpdateFrame);
            animationInput.DestinationStateLoopCount = 0;

            // The normalized duration is relative to the destination state: 0.25 on a 2 s
            // destination gives a 0.5 s blend.
            animationInput.TransitionDuration = normalizedTransitionDuration * animationInput.DestinationStateDuration;
            animationInput.TransitionTime = 0f;
            // While this blend runs, the destination state's own transitions are not evaluated.
            // Only any-state transitions can interrupt it.
            animationInput.AllowCheckNextStateTransition = false;
        }

        /// <summary>
        /// Like CrossFade, but the blend length is given in seconds, and the destination starts
        /// offsetInSecond seconds into its motion rather than at 0.
        /// </summary>
        public void CrossFadeInFixedTime(int inputIndex, int stateHash, float fixedTransitionDuration, int layer, float offsetInSecond = 0f)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];
            var newStateIndex = GetStateIndexInController(animationInput.AnimatorControllerIndex, stateHash);
            if (newStateIndex < 0)
            {
                return;
            }
            ref var controller = ref AllControllers[animationInput.AnimatorControllerIndex];
            ref var currentState = ref controller.AllStates[animationInput.CurrentStateIndex];
            ref var destinationState = ref controller.AllStates[newStateIndex];

            animationInput.DestinationStateIndex = newStateIndex;
            // The offset is in seconds, not normalized. If it exceeds the destination's duration,
            // the next update wraps it for a looping motion or clamps it for a non-looping one.
            animationInput.DestinationStateTime = offsetInSecond;
            UpdateStateDuration(ref animationInput, ref destinationState, out animationInput.DestinationStateDuration, out animationInput.DestinationDurationNextUpdateFrame);
            animationInput.DestinationStateLoopCount = 0;

            // Used as-is, so a 0 s duration completes the blend on the next update.
            animationInput.TransitionDuration = fixedTransitionDuration;
            animationInput.TransitionTime = 0.0f;
            animationInput.AllowCheckNextStateTransition = false;
        }

        /// <summary>
        /// Writes the weighted clip list for one input into the caller's reusable array. The count
        /// restarts at 0 on each call, the array is created with 5 slots when null, and the
        /// emitters grow it through the ref parameter so the caller keeps the larger array.
        /// </summary>
        public void FillOutputFrom(int inputIndex, ref OutputMotion[] outputMotions, ref byte outputMotionCount)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];
            ref var controller = ref AllControllers[animationInput.AnimatorControllerIndex];
            ref var currentState = ref controller.AllStates[animationInput.CurrentStateIndex];

            outputMotionCount = 0;
            if(outputMotions == null) outputMotions = new OutputMotion[5];

            var transitionWeight = 0f;

            // A destination equal to the current state is treated as no blend, so the current
            // state gets full weight.
            if (animationInput.DestinationStateIndex >= 0 && animationInput.DestinationStateIndex != animationInput.CurrentStateIndex)
            {
                var destinationStateIndex = animationInput.DestinationStateIndex;
                ref var destinationState = ref controller.AllStates[destinationStateIndex];

                // Blend progress in seconds over blend length, capped at 1. For example, 0.3 s
                // into a 1.2 s blend gives 0.25: the destination is emitted with weight 0.25 and
                // the current state with 0.75.
                transitionWeight = animationInput.TransitionTime / animationInput.TransitionDuration;
                transitionWeight = (transitionWeight < 1.0f) ? transitionWeight : 1.0f;

                // The destination's entries are written before the current state's, so they come
                // first in the output list.
                var destinationStateNormalizedTime = animationInput.DestinationStateTime / animationInput.DestinationStateDuration;

                FillOutputMotionFor(ref animationInput, ref destinationState, destinationStateNormalizedTime, transitionWeight,
                    ref outputMotions, ref outputMotionCount);
            }

            // Raw time over duration. The clip emitters clamp this into the range 0 to 0.999
            // before storing it.
            var currentStateNormalizedTime = animationInput.CurrentStateTime / animationInput.CurrentStateDuration;

            FillOutputMotionFor(ref animationInput, ref currentState, currentStateNormalizedTime, 1.0f - transitionWeight,
                ref outputMotions, ref outputMotionCount);
        }

        /// <summary>
        /// Binary search over AllParameters, which must be sorted ascending by ParameterNameHash,
        /// using a half-open range. For hashes [-40, 7, 19, 55], searching 20 goes mid 2 (19 &lt;
        /// 20, start 3), then mid 3 (55 &gt; 20, end 3), stops and returns -1.
        /// </summary>
        public int GetParameterIndex(int inputIndex, int parameterHash)
        {
            var animatorControllerIndex = AnimationInputs.Container[inputIndex].AnimatorControllerIndex;
            var parameters = AllControllers[animatorControllerIndex].AllParameters;

            // Perform a binary search on an ordered (per parameter name hashs) array
            int start = 0;
            int end = parameters.Length;
            while (start < end)
            {
                // Shifting the sum halves it. start and end never exceed the parameter count, so
                // the sum stays small.
                int mid = (start + end) >> 1;
                int guid = parameters[mid].ParameterNameHash;
                if (parameterHash == guid) return mid;
                if (guid < parameterHash) { start = mid + 1; }
                else { end = mid; }
            }
            // -1 means the hash is not a parameter of the bound controller.
            return -1;
        }

        /// <summary>
        /// Same search as GetParameterIndex. An unknown hash returns 0, which cannot be told apart
        /// from a parameter that holds 0.
        /// </summary>
        public float GetParameterValue(int inputIndex, int parameterHash)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];
            var animatorControllerIndex = AnimationInputs.Container[inputIndex].AnimatorControllerIndex;
            var parameters = AllControllers[animatorControllerIndex].AllParameters;

            // Perform a binary search on an ordered (per parameter name hashs) array
            int start = 0;
            int end = parameters.Length;
            while (start < end)
            {
                int mid = (start + end) >> 1;
                int guid = parameters[mid].ParameterNameHash;
                if (parameterHash == guid) return animationInput.ParameterValues[mid];
                if (guid < parameterHash) { start = mid + 1; }
                else { end = mid; }
            }
            return 0;
        }

        /// <summary>
        /// Same search, writing into the input's value buffer. An unknown hash is ignored silently.
        /// A positive value on a trigger parameter stays set until a taken transition or entry
        /// transition that tests it resets it to 0.
        /// </summary>
        public void SetParameterValue(int inputIndex, int parameterHash, float value)
        {
            ref var animationInput = ref AnimationInputs.Container[inputIndex];

            var animatorControllerIndex = AnimationInputs.Container[inputIndex].AnimatorControllerIndex;
            ref var parameters = ref AllControllers[animatorControllerIndex].AllParameters;

            // Perform a binary search on an ordered (per parameter name hashs) array
            int start = 0;
            int end = parameters.Length;
            while (start < end)
            {
                int mid = (start + end) >> 1;
                int guid = parameters[mid].ParameterNameHash;
                if (parameterHash == guid)
                {
                    // The value index equals the parameter's position in AllParameters, which is
                    // how conditions and blend trees address the same slot.
                    animationInput.ParameterValues[mid] = value;
                    return;
                }
                if (guid < parameterHash) { start = mid + 1; }
                else { end = mid; }
            }
        }

        /// <summary>
        /// Linear scan for the first state whose StateNameHash matches, in the input's bound
        /// controller. Returns -1 when none matches.
        /// </summary>
        public int GetStateIndex(int inputIndex, int stateHash)
        {
            var animatorControllerIndex = AnimationInputs.Container[inputIndex].AnimatorControllerIndex;
            var states = AllControllers[animatorControllerIndex].AllStates;
            for(int i = 0; i < states.Length; i++)
            {
                if(states[i].StateNameHash == stateHash)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan with the controller chosen directly. Play and both cross-fade methods resolve
        /// their hash here, against the input's bound controller.
        /// </summary>
        public int GetStateIndexInController(int animatorControllerIndex, int stateHash)
        {
            var states = AllControllers[animatorControllerIndex].AllStates;
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i].StateNameHash == stateHash)
                {
                    return i;
                }
            }
            return -1;
        }

        #region Private methods
        
        /// <summary>
        /// One step for one record. In order, it scales the delta, advances the current state,
        /// refreshes a blend-tree duration, advances a pending blend and possibly promotes its
        /// destination, checks any-state and then current-state transitions, and finally stores
        /// this frame's values for the next frame's exit-time tests.
        /// </summary>
        private void UpdateAnimation(ref AnimationInput animationInput, float deltaTime)
        {
            // Update the speed based multiplier
            if (animationInput.Speed != 0f)
            {
                // A Speed of 0 leaves the delta unscaled rather than pausing. A Speed of 2 turns a
                // 0.016 s delta into 0.032 s.
                deltaTime *= animationInput.Speed;
            }

            // These indexes are captured before anything below can change the current or
            // destination state this frame.
            animationInput.PreviousFrameCurrentStateIndex = animationInput.CurrentStateIndex;
            animationInput.PreviousFrameDestinationStateIndex = animationInput.DestinationStateIndex;

            ref var controller = ref AllControllers[animationInput.AnimatorControllerIndex];
            ref var currentState = ref controller.AllStates[animationInput.CurrentStateIndex];

            // Update current state time first
            animationInput.CurrentStateTime += deltaTime;
            // The test is strict, so a time exactly equal to the duration is neither wrapped nor
            // counted as a loop.
            if (animationInput.CurrentStateTime > animationInput.CurrentStateDuration)
            {
                // Overshoot, update the number of loops already performed
                if (currentState.MotionIsLooping)
                {
                    // Whole loops are counted in one step, so a large delta can add several. For
                    // example, time 2.5 s on a 1 s looping clip adds 2 loops and leaves 0.5 s.
                    var nbOfLoops = Mathf.FloorToInt(animationInput.CurrentStateTime / animationInput.CurrentStateDuration);
                    animationInput.CurrentStateLoopCount += nbOfLoops;
                    animationInput.CurrentStateTime -= (nbOfLoops * animationInput.CurrentStateDuration);
                }
                else
                {
                    // A non-looping state stops at its end, where its normalized time stays at 1.
                    animationInput.CurrentStateTime = animationInput.CurrentStateDuration;
                }
            }

            // Update current state duration if state is a blend tree and there are parameters updated
            if (animationInput.CurrentDurationNextUpdateFrame >= 0 && --animationInput.CurrentDurationNextUpdateFrame < 1)
            {
                // Reached on every 10th update for blend-tree states: UpdateStateDuration sets the
                // counter to 10, and each update pre-decrements it until it drops below 1. Clip
                // states hold -1, so the first test fails and the counter is never decremented.
                var oldDuration = animationInput.CurrentStateDuration;
                UpdateStateDuration(ref animationInput, ref currentState, out animationInput.CurrentStateDuration, out animationInput.CurrentDurationNextUpdateFrame);
                // Rescaling keeps the same normalized position when the blend parameters change
                // the length. For example, 1 s into a 2 s blend becomes 1.5 s when the new length
                // is 3 s. Changes of 0.01 s or less are ignored.
                if(oldDuration > 0f && Math.Abs(oldDuration - animationInput.CurrentStateDuration) > 0.01f)
                {
                    animationInput.CurrentStateTime = animationInput.CurrentStateTime * (animationInput.CurrentStateDuration / oldDuration);
                }
            }

            // Check if there's a pending transition already going on
            if (animationInput.DestinationStateIndex >= 0)
            {
                // The destination advances with the same scaled delta and the same wrap or clamp
                // rules as the current state.
                var destinationStateIndex = animationInput.DestinationStateIndex;
                ref var destinationState = ref controller.AllStates[destinationStateIndex];
                // Update destination state time and associated loop count
                animationInput.DestinationStateTime += deltaTime;
                if (animationInput.DestinationStateTime > animationInput.DestinationStateDuration)
                {
                    // Overshoot, update the number of loops already performed
                    if (destinationState.MotionIsLooping)
                    {
                        var nbOfLoops = Mathf.FloorToInt(animationInput.DestinationStateTime / animationInput.DestinationStateDuration);
                        animationInput.DestinationStateLoopCount += nbOfLoops;
                        animationInput.DestinationStateTime -= (nbOfLoops * animationInput.DestinationStateDuration);
                    }
                    else
                    {
                        animationInput.DestinationStateTime = animationInput.DestinationStateDuration;
                    }
                }

                // Update transition time
                animationInput.TransitionTime += deltaTime;
                // A blend whose duration is 0 or less completes on its first update.
                if(animationInput.TransitionTime >= animationInput.TransitionDuration)
                {
                    // If transition is done, copy destination into current state
                    animationInput.CurrentStateIndex = destinationStateIndex;
                    // The destination's loop count and time carry over, so the promoted state
                    // continues where it was playing during the blend.
                    animationInput.CurrentStateLoopCount = animationInput.DestinationStateLoopCount;
                    animationInput.CurrentStateTime = animationInput.DestinationStateTime;
                    var oldDuration = animationInput.DestinationStateDuration;
                    // The duration is recomputed for the new current state, and its refresh
                    // countdown restarts. The old destination duration is kept only to rescale the
                    // time below.
                    UpdateStateDuration(ref animationInput, ref destinationState, out animationInput.CurrentStateDuration, out animationInput.CurrentDurationNextUpdateFrame);
                    if (oldDuration > 0f && Math.Abs(oldDuration - animationInput.CurrentStateDuration) > 0.01f)
                    {
                        animationInput.CurrentStateTime = animationInput.CurrentStateTime * (animationInput.CurrentStateDuration / oldDuration);
                    }

                    // Reset destination state information
                    animationInput.DestinationStateIndex = -1;
                    // Clearing the destination ends the blend, so FillOutputFrom gives the current
                    // state full weight from now on.
                    animationInput.DestinationStateLoopCount = 0;
                    animationInput.DestinationStateTime = 0;
                    animationInput.DestinationStateDuration = 0;

                    // Reset these values in order to force next frame to detect a change
                    animationInput.PreviousFrameCurrentStateLoopCount = 0;
                    animationInput.PreviousFrameCurrentStateTime = 0;
                    animationInput.PreviousFrameCurrentStateDuration = 0f;
                    animationInput.PreviousFrameDestinationStateLoopCount = 0;
                    animationInput.PreviousFrameDestinationStateTime = 0;
                    // The return that follows skips the end-of-method snapshot, so these zeros are
                    // what the next update's exit-time checks use as previous-frame values.
                    animationInput.PreviousFrameDestinationStateDuration = 0f;

                    // No more transition allowed this frame.
                    return;
                }
                else if (animationInput.DestinationDurationNextUpdateFrame >= 0 && --animationInput.DestinationDurationNextUpdateFrame < 1)
                {
                    // Update destination state duration if still transitioning to a blend tree and there are parameters updated
                    var oldDuration = animationInput.DestinationStateDuration;
                    // Refreshed only while the blend is still running. This counts down like the
                    // current state's counter and rescales the destination time the same way.
                    UpdateStateDuration(ref animationInput, ref destinationState, out animationInput.DestinationStateDuration, out animationInput.DestinationDurationNextUpdateFrame);
                    if (oldDuration > 0f && Math.Abs(oldDuration - animationInput.DestinationStateDuration) > 0.01f)
                    {
                        animationInput.DestinationStateTime = animationInput.DestinationStateTime * (animationInput.DestinationStateDuration / oldDuration);
                    }
                }

                // Set by the transition that started this blend. CrossFade and
                // CrossFadeInFixedTime set it to false. When true, the destination's own
                // transitions are tested against destination times and can replace the pending
                // destination.
                if (animationInput.AllowCheckNextStateTransition)
                {
                    // If transition in progress, update transitions based on destination state only
                    CheckTransitions(ref controller, ref animationInput, destinationState.Transitions, deltaTime, true);
                }
            }

            // Parse transitions to see if there's one that can be used from any state
            CheckTransitions(ref controller, ref animationInput, controller.AnyStateTransitions, deltaTime, false);

            // Check if there's no transitions in progress before parsing the current state transitions
            if (animationInput.DestinationStateIndex < 0)
            {
                // Any-state transitions have just been checked, even during a blend, and take
                // precedence. Per-state transitions run only when no blend is pending after that,
                // including the case where an instant any-state switch already changed the current
                // state this frame.
                ref var state = ref controller.AllStates[animationInput.CurrentStateIndex];
                CheckTransitions(ref controller, ref animationInput, state.Transitions, deltaTime, false);
            }

            // Once all times have beem updated (even the ones used for transitions detection) remzmber the current values
            // (useful for transition checks on "Exit Time" event)
            animationInput.PreviousFrameCurrentStateLoopCount = animationInput.CurrentStateLoopCount;
            // These become the previous-frame values that CheckTransitions compares against next
            // frame, so each exit-time crossing is detected within exactly one update.
            animationInput.PreviousFrameCurrentStateTime = animationInput.CurrentStateTime;
            animationInput.PreviousFrameCurrentStateDuration = animationInput.CurrentStateDuration;
            animationInput.PreviousFrameDestinationStateLoopCount = animationInput.DestinationStateLoopCount;
            animationInput.PreviousFrameDestinationStateTime = animationInput.DestinationStateTime;
            animationInput.PreviousFrameDestinationStateDuration = animationInput.DestinationStateDuration;
        }

        /// <summary>
        /// Tests transitions in array order and takes the first one whose conditions pass and whose
        /// exit time, if any, was crossed since the previous frame. It then either switches state
        /// immediately or starts a blend, and stops. The source times come from the destination or
        /// the current state, depending on the flag.
        /// </summary>
        private void CheckTransitions(ref AnimatorController animatorController, 
            ref AnimationInput animationInput, AnimatorTransition[] transitions, float deltaTime, 
            bool useDestinationStateAsSource)
        {
            float stateDuration, stateTime, stateLoopCount, stateNormalizedTime, sourceNormalizedTime;
            bool stateIsLooping;

            float sourceStateDuration, sourceStateTime;
            int sourceStateLoopCount;

            // Each value comes in two sets: the state's values for this frame, and the stored
            // previous-frame values used to detect a crossing.
            if (useDestinationStateAsSource)
            {
                stateDuration = animationInput.DestinationStateDuration;
                stateIsLooping = animatorController.AllStates[animationInput.DestinationStateIndex].MotionIsLooping;
                stateTime = animationInput.DestinationStateTime;
                stateLoopCount = animationInput.DestinationStateLoopCount;

                sourceStateDuration = animationInput.PreviousFrameDestinationStateDuration;
                sourceStateTime = animationInput.PreviousFrameDestinationStateTime;
                sourceStateLoopCount = animationInput.PreviousFrameDestinationStateLoopCount;
            }
            else
            {
                stateDuration = animationInput.CurrentStateDuration;
                stateIsLooping = animatorController.AllStates[animationInput.CurrentStateIndex].MotionIsLooping;
                stateTime = animationInput.CurrentStateTime;
                stateLoopCount = animationInput.CurrentStateLoopCount;

                sourceStateDuration = animationInput.PreviousFrameCurrentStateDuration;
                sourceStateTime = animationInput.PreviousFrameCurrentStateTime;
                sourceStateLoopCount = animationInput.PreviousFrameCurrentStateLoopCount;
            }

            // With a zero duration, the normalized time is 1, so any exit time up to 1 counts as
            // reached. The previous-frame value stays 0 when either duration is 0, for example
            // just after the resets above.
            stateNormalizedTime = 1.0f;
            sourceNormalizedTime = 0f;
            if (stateDuration > 0.0f)
            {
                // For example, 1.5 s into a 2 s state with 1.2 s stored last frame gives 0.75 now
                // and 0.6 for the previous frame.
                stateNormalizedTime = stateTime / stateDuration;
                if (sourceStateDuration > 0)
                {
                    sourceNormalizedTime = sourceStateTime / sourceStateDuration;
                }
            }

            for (int i = 0; i < transitions.Length; i++)
            {
                ref var transition = ref transitions[i];
                // A transition with no conditions passes this test, because CheckConditions
                // returns true for an empty array.
                if (CheckConditions(ref transition.Conditions, ref animationInput))
                {
                    // If there really are conditions for this transition, check if there's an "exit time" to satisfy (end of a loop)
                    var destinationStateIndex = transition.DestinationStateIndex;
                    // A negative state index means the transition targets a state machine. Its
                    // entry transitions choose the state, and any triggers they test are reset
                    // during this lookup, before the exit-time test below decides whether this
                    // transition is taken.
                    if (destinationStateIndex < 0)
                    {
                        // Perform a breadth search on state machine to find the first valid entry transition
                        ref var stateMachine = ref animatorController.AllStateMachines[transition.DestinationStateMachineIndex];
                        destinationStateIndex = GetStateIndexBasedOnEntryTransitions(ref animatorController, ref animationInput, ref stateMachine);
                    }

                    // If the pending destination state is already this one, stop checking transitions
                    if (animationInput.DestinationStateIndex == destinationStateIndex)
                    {
                        // Without this stop, a transition whose conditions stay true would restart
                        // the blend into the same destination on every frame.
                        break;
                    }

                    if (transition.HasExitTime)
                    {
                        // For looping states with ExitTime above 1, the exit time is an absolute
                        // count: it fires once, when loops plus normalized time reaches it this
                        // frame after being at or below it last frame. For example, ExitTime 2.5,
                        // previous 2.4, now 2.6 fires.
                        if (stateIsLooping)
                        {
                            // If state is looping, only alow transition if it is at the end of a loop (end of the state or exit time)
                            if (transition.ExitTime > 1)
                            {
                                // An exit time superior to one only allow transition on exit time
                                if (stateLoopCount + stateNormalizedTime < transition.ExitTime) continue;
                                else if (sourceStateLoopCount + sourceNormalizedTime > transition.ExitTime) continue;
                            }
                            else
                            {
                                // Check if there is any tick in the temporal range that crossed the threshold "original + the normalized exit time"
                                var stateSourceTimeSplatValue = stateLoopCount + stateNormalizedTime;
                                // For looping states with ExitTime of 1 or less, the check repeats
                                // every loop against this loop's threshold. For example, ExitTime
                                // 0.8 in loop 3 has threshold 3.8: 3.85 now and 3.75 last frame
                                // fires.
                                var thresholdValue = stateLoopCount  + transition.ExitTime;
                                var thresholdSourceSplatValue = sourceStateLoopCount + sourceNormalizedTime;

                                var condition = false;
                                if (stateSourceTimeSplatValue >= thresholdValue && thresholdSourceSplatValue <= thresholdValue)
                                {
                                    condition = true;
                                }
                                else if (stateLoopCount > 0f)
                                {
                                    // This covers a wrap between frames. For example, ExitTime
                                    // 0.95, last frame 2.9 (loop 2), now 3.1 (loop 3): the loop-3
                                    // threshold 3.95 is not reached, but 2.95 lies between 2.9 and
                                    // 3.1, so it fires.
                                    var thresholdValue2 = stateLoopCount - 1 + transition.ExitTime;
                                    if (stateSourceTimeSplatValue >= thresholdValue2 && thresholdSourceSplatValue <= thresholdValue2)
                                    {
                                        condition = true;
                                    }
                                }

                                if (!condition) continue;
                            }
                        }
                        else
                        {
                            // If state is not looping, only allow transition when the exit time has been crossed since the previous frame
                            if (stateLoopCount + stateNormalizedTime < transition.ExitTime)
                                continue;
                            // Equal values on both sides still pass. A non-looping clip held at
                            // its end keeps 1 now and 1 last frame, so an exit time of 1 keeps
                            // qualifying on later frames; the same-destination stop above prevents
                            // restarting the blend.
                            if (sourceStateLoopCount + sourceNormalizedTime > transition.ExitTime)
                                continue;
                        }
                    }
                    // else allow transition anytime

                    // Update destination state time based on the state machine transition
                    animationInput.DestinationStateTime = transition.DestinationStateOffset;

                    // Blend duration of the transition
                    var duration = transition.BlendDuration;

                    // The destination duration is computed into locals. Whether it goes to the
                    // current fields (instant switch) or to the destination fields (blend) is
                    // decided below.
                    ref var destinationState = ref animatorController.AllStates[destinationStateIndex];
                    UpdateStateDuration(ref animationInput, ref destinationState, out float destinationStateDuration, out int destinationDurationNextUpdateFrame);

                    // Set destination state duration and perform the transition there and now if blend duration is zero
                    if (duration <= 0)
                    {
                        // The instant switch does not return from UpdateAnimation. When it happens
                        // during the any-state pass, the per-state pass that follows then tests
                        // the new current state's transitions in the same frame.
                        animationInput.CurrentStateIndex = destinationStateIndex;
                        animationInput.CurrentStateLoopCount = 0;
                        // The destination offset set above becomes the new current time, in
                        // seconds.
                        animationInput.CurrentStateTime = animationInput.DestinationStateTime;
                        animationInput.CurrentStateDuration = destinationStateDuration;
                        animationInput.CurrentDurationNextUpdateFrame = destinationDurationNextUpdateFrame; 
                        animationInput.DestinationStateLoopCount = 0;
                        animationInput.DestinationStateTime = 0;
                        animationInput.DestinationStateIndex = -1;
                        animationInput.DestinationStateDuration = 0;
                        // All destination fields are cleared, so no blend output or blend-duration
                        // countdown remains from this switch.
                        animationInput.DestinationDurationNextUpdateFrame = -1;

                    }
                    else
                    {
                        // Adjust duration if it was expressed as a normalized time
                        if (!transition.HasFixedDuration)
                            duration *= stateDuration;

                        // Set new destination state ready for next iteration
                        animationInput.DestinationStateIndex = destinationStateIndex;
                        // These fields make the frame update advance the destination, blend it and
                        // promote it once TransitionTime reaches TransitionDuration.
                        animationInput.DestinationStateDuration = destinationStateDuration;
                        animationInput.DestinationDurationNextUpdateFrame = destinationDurationNextUpdateFrame;
                        animationInput.TransitionTime = 0f;
                        // A normalized blend length is scaled by the source state's duration,
                        // unlike CrossFade, which scales by the destination's. For example, 0.25
                        // from a 2 s source gives 0.5 s.
                        animationInput.TransitionDuration = duration;
                        // This decides whether the destination's own transitions may interrupt the
                        // blend.
                        animationInput.AllowCheckNextStateTransition = transition.AllowCheckNextStateTransition;
                        // Loop counting for the destination restarts with each new blend, whatever
                        // was pending before.
                        animationInput.DestinationStateLoopCount = 0;

                        // Overshoot of transition time to adjust with more gracefully
                        if (animationInput.DestinationStateTime > destinationStateDuration)
                        {
                            // Only one loop is removed here. For example, an offset of 2.5 s on a
                            // 1 s loop leaves loop 1 at 1.5 s, and the next update's whole-loop
                            // wrap finishes the reduction.
                            if (destinationState.MotionIsLooping)
                            {
                                animationInput.DestinationStateLoopCount++;
                                animationInput.DestinationStateTime -= destinationStateDuration;
                            }
                            else
                            {
                                // A non-looping destination starts at its end when the offset
                                // exceeds its length.
                                animationInput.DestinationStateTime = destinationStateDuration;
                            }
                        }
                    }

                    // Those values have to be reset to fool the next loop detection
                    animationInput.PreviousFrameCurrentStateLoopCount = 0;
                    // Zeroed previous-frame values make the next frame start its crossing test
                    // from 0.
                    animationInput.PreviousFrameCurrentStateTime = 0f;
                    animationInput.PreviousFrameDestinationStateDuration = 0f;
                    animationInput.PreviousFrameDestinationStateLoopCount = 0;
                    animationInput.PreviousFrameDestinationStateTime = 0f;
                    animationInput.PreviousFrameDestinationStateDuration = 0f;

                    // Also clear the conditions
                    for (int cidx = 0; cidx < transition.Conditions.Length; cidx++)
                    {
                        // Only trigger parameters used by the taken transition are reset. Bool,
                        // int and float parameters keep their values, so their conditions may
                        // still hold on later frames.
                        var parameterIndex = transition.Conditions[cidx].ParameterIndex;
                        if (animatorController.AllParameters[parameterIndex].ParameterType == AnimatorParameterType.Trigger)
                        {
                            animationInput.ParameterValues[parameterIndex] = 0f;
                        }
                    }

                    // Exit from loop !
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a state by testing a machine's entry transitions in order. The first one whose
        /// conditions pass and whose target resolves to a state wins, descending into sub-state
        /// machines through recursion. When none applies, the machine's DefaultStateIndex is
        /// returned.
        /// </summary>
        private int GetStateIndexBasedOnEntryTransitions(ref AnimatorController animatorController,
            ref AnimationInput animationInput, ref AnimatorStateMachine stateMachine)
        {
            // A null entry array is treated as empty, so the default state is returned.
            var entryTransitionCount = stateMachine.EntryTransitions != null ? stateMachine.EntryTransitions.Length : 0;
            for (int i = 0; i < entryTransitionCount; i++)
            {
                ref var transition = ref stateMachine.EntryTransitions[i];
                if (CheckConditions(ref transition.Conditions, ref animationInput))
                {
                    var destinationStateIndex = -1;
                    // A state target takes precedence over a machine target. A transition with
                    // neither stays at -1 and is passed over.
                    if (transition.DestinationStateIndex >= 0)
                    {
                        destinationStateIndex = transition.DestinationStateIndex;
                    }
                    else if (transition.DestinationStateMachineIndex >= 0)
                    {
                        ref var otherStateMachine = ref AllControllers[animationInput.AnimatorControllerIndex].AllStateMachines[transition.DestinationStateMachineIndex];
                        // The nested machine applies the same rules, including its own default.
                        // The result is used only when it is not negative; otherwise the loop
                        // tries the next entry transition here.
                        destinationStateIndex = GetStateIndexBasedOnEntryTransitions(ref animatorController, ref animationInput, ref otherStateMachine);
                    }
                    // Triggers are reset only once a state is resolved, so a failed entry
                    // transition leaves its triggers armed.
                    if (destinationStateIndex >= 0)
                    {
                        // Also clear the conditions if currently used with an Entry Transition
                        for (int cidx = 0; cidx < transition.Conditions.Length; cidx++)
                        {
                            var parameterIndex = transition.Conditions[cidx].ParameterIndex;
                            if (animatorController.AllParameters[parameterIndex].ParameterType == AnimatorParameterType.Trigger)
                            {
                                animationInput.ParameterValues[parameterIndex] = 0f;
                            }
                        }

                        return destinationStateIndex;
                    }
                }
            }
            // Reached when no entry transition resolves to a state, including when the array is
            // empty.
            return stateMachine.DefaultStateIndex;
        }

        /// <summary>
        /// Logical AND over all conditions, stopping at the first failure. An empty array returns
        /// true. Parameter values are floats, so every comparison works on the float value stored
        /// for that parameter.
        /// </summary>
        private bool CheckConditions(ref AnimatorCondition[] conditions, ref AnimationInput animationInput)
        {
            var success = true;
            for (int cidx = 0; cidx < conditions.Length; cidx++)
            {
                ref var condition = ref conditions[cidx];
                var parameterIndex = condition.ParameterIndex;

                switch (condition.Comparison)
                {
                    case AnimatorConditionComparison.If:
                        // Only a value above 0 passes, so a negative value fails both If and
                        // IfNot.
                        success &= animationInput.ParameterValues[parameterIndex] > 0;
                        break;
                    case AnimatorConditionComparison.IfNot:
                        // Exact zero is required. Triggers and bools reset to 0 pass.
                        success &= animationInput.ParameterValues[parameterIndex] == 0;
                        break;
                    case AnimatorConditionComparison.Greater:
                        success &= animationInput.ParameterValues[parameterIndex] > condition.Threshold;
                        break;
                    case AnimatorConditionComparison.Less:
                        success &= animationInput.ParameterValues[parameterIndex] < condition.Threshold;
                        break;
                    case AnimatorConditionComparison.Equals:
                        // Exact float equality, which works for whole numbers stored by int
                        // parameters.
                        success &= animationInput.ParameterValues[parameterIndex] == condition.Threshold;
                        break;
                    case AnimatorConditionComparison.NotEqual:
                        success &= animationInput.ParameterValues[parameterIndex] != condition.Threshold;
                        break;
                    case AnimatorConditionComparison.None:
                    default:
                        // An unexpected comparison aborts the whole update, because the exception
                        // propagates out of UpdateAnimation.
                        throw new ArgumentOutOfRangeException();
                }

                if (!success) return false;
            }
            return true;
        }

        /// <summary>
        /// Expands a blend tree into weighted clip entries, multiplying the parent's weight by each
        /// child's blend weight and giving every child the same normalized time. 1D trees
        /// interpolate between neighbouring thresholds, and 2D trees use gradient-band weights from
        /// a scratch buffer.
        /// </summary>
        private void FillOutputMotionFor(ref AnimationInput animationInput, ref BlendTree blendTree, float normalizedTime, float weight, 
            ref OutputMotion[] outputMotions, ref byte outputMotionCount)
        {
            switch (blendTree.BlendType)
            {
                case BlendTreeType.Simple1D:
                    // The parameter is read by value index, so BlendParameter must be a slot in
                    // ParameterValues.
                    float parameterValue = animationInput.ParameterValues[blendTree.BlendParameter];
                    var lastIndex = blendTree.ChildMotions.Length - 1;
                    // Thresholds are assumed ascending. At or below the first one, only the first
                    // child is emitted, at the full parent weight.
                    if (parameterValue <= blendTree.ChildMotions[0].Threshold)
                    {
                        // Blend with first element only
                        FillOutputMotionFor(ref animationInput, ref blendTree, 0, normalizedTime, weight, ref outputMotions, ref outputMotionCount);
                    }
                    else if (parameterValue < blendTree.ChildMotions[lastIndex].Threshold)
                    {
                        // Blend between 2 elements
                        for (int i = 0; i + 1 < blendTree.ChildMotions.Length; i++)
                        {
                            var next = blendTree.ChildMotions[i + 1].Threshold;
                            // This finds the first pair whose upper threshold is at or above the
                            // value. For example, thresholds [0, 1, 3] and value 2 select children
                            // 1 and 2.
                            if (parameterValue <= next)
                            {
                                var prev = blendTree.ChildMotions[i].Threshold;
                                // Linear position between the pair: (2 - 1) / (3 - 1) = 0.5, so
                                // with parent weight 0.8 each child gets 0.4. Equal thresholds
                                // give the upper child full weight and avoid dividing by zero.
                                var nextWeight = next > prev ? ((parameterValue - prev) / (next - prev)) : 1.0f;
                                var prevWeight = 1.0f - nextWeight;

                                // A zero-weight side is not emitted, so a value exactly on a
                                // threshold yields one entry, not two.
                                if (prevWeight > 0.0f)
                                {
                                    FillOutputMotionFor(ref animationInput, ref blendTree, i, normalizedTime, weight * prevWeight, ref outputMotions, ref outputMotionCount);
                                }
                                if (nextWeight > 0.0f)
                                {
                                    FillOutputMotionFor(ref animationInput, ref blendTree, i + 1, normalizedTime, weight * nextWeight, ref outputMotions, ref outputMotionCount);
                                }
                                // Only one pair is ever blended in a 1D tree.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Blend with last element only (or even clamp it there for lazy executions!)
                        FillOutputMotionFor(ref animationInput, ref blendTree, lastIndex, normalizedTime, weight, ref outputMotions, ref outputMotionCount);
                    }

                    // Done.
                    break;
                case BlendTreeType.SimpleDirectional2D:
                case BlendTreeType.FreeformDirectional2D:
                    // A slot is taken before the child loop because children may be 2D trees that
                    // take the next slot while this one's weights are still being read.
                    var weightCollectionIndex = nextFreeWeightCollectionIndex++;
                    ref var weightCollection = ref weightCollections[weightCollectionIndex];
                    // Resize only grows the buffer. Entries past this tree's child count may hold
                    // older values but are never read here.
                    weightCollection.Resize(blendTree.ChildMotions.Length);
                    var x = animationInput.ParameterValues[blendTree.BlendParameter];
                    var y = animationInput.ParameterValues[blendTree.BlendParameterY];

                    // Compute contribution band for each children motion
                    Vector2 input = new Vector2(x, y);
                    // Polar bands treat distance from the centre and angle separately. The
                    // resulting weights are normalized to sum to 1 before the parent weight is
                    // applied.
                    FillGradientBandsInPolarSpaceWeightFor(ref input, ref blendTree, ref weightCollection);

                    // Recursively fill motions based on contribution band (from all children notion)
                    for (int idx = 0; idx < blendTree.ChildMotions.Length; idx++)
                    {
                        var childMotionWeight = weightCollection.Weights[idx] * weight;
                        // Children with no share are not emitted, which keeps the output list
                        // short.
                        if (childMotionWeight > 0f)
                        {
                            FillOutputMotionFor(ref animationInput, ref blendTree, idx, normalizedTime, childMotionWeight, 
                                ref outputMotions, ref outputMotionCount);
                        }
                    }

                    // Release Weight collection for this iteration
                    nextFreeWeightCollectionIndex--;

                    // Done.
                    break;
                case BlendTreeType.FreeformCartesian2D:
                    // Same slot discipline as the polar case. Weights here depend only on
                    // Cartesian distances between the input and the sample positions.
                    weightCollectionIndex = nextFreeWeightCollectionIndex++;
                    ref var weightCollection2 = ref weightCollections[weightCollectionIndex];
                    weightCollection2.Resize(blendTree.ChildMotions.Length);
                    var x2 = animationInput.ParameterValues[blendTree.BlendParameter];
                    var y2 = animationInput.ParameterValues[blendTree.BlendParameterY];

                    // Compute contribution band for each children motion
                    Vector2 input2 = new Vector2(x2, y2);
                    // Normalized Cartesian band weights for every child are written into the slot.
                    FillCartesianGradientBandsWeightFor(ref input2, ref blendTree, ref weightCollection2);

                    // Recursively fill motions based on contribution band (from all children notion)
                    for (int idx = 0; idx < blendTree.ChildMotions.Length; idx++)
                    {
                        var childMotionWeight = weightCollection2.Weights[idx] * weight;
                        if (childMotionWeight > 0f)
                        { 
                            FillOutputMotionFor(ref animationInput, ref blendTree, idx, normalizedTime, childMotionWeight, 
                                ref outputMotions, ref outputMotionCount);
                        }
                    }

                    // Release Weight collection for this iteration
                    nextFreeWeightCollectionIndex--;

                    // Done.
                    break;
                // Direct blend trees are rejected with an exception, as is any other type not
                // listed above.
                case BlendTreeType.Direct:
                    throw new NotImplementedException("Blend tree 'Direct' interpolation is not implemented.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Emits one state: a state with a clip index writes a single entry, and a state without
        /// one expands its blend tree. The clip comes from the override's OverrideClips when an
        /// override is bound, indexed by the same clip index as the base controller.
        /// </summary>
        private void FillOutputMotionFor(ref AnimationInput animationInput, ref AnimatorState state, float normalizedTime, float weight, 
            ref OutputMotion[] outputMotions, ref byte outputMotionCount)
        {
            if (state.AnimationClipIndex >= 0)
            {
                // Retrieve the animation clip associated with this state
                AnimatorClip[] clips;
                if (animationInput.AnimatorControllerOverrideIndex >= 0)
                {
                    clips = AllOverrideController[animationInput.AnimatorControllerOverrideIndex].OverrideClips;
                }
                else
                {
                    clips = AllControllers[animationInput.AnimatorControllerIndex].AllClips;
                }
                
                ref var clip = ref clips[state.AnimationClipIndex];

                // Growth doubles past the current count: a full 5-slot array becomes 12. The
                // caller's array reference is replaced through ref, and existing entries are
                // copied.
                if (outputMotionCount >= outputMotions.Length)
                {
                    Array.Resize(ref outputMotions, (outputMotionCount + 1) * 2);
                }

                // Apply the frame to output motion array of the animation input
                ref var outputMotion = ref outputMotions[outputMotionCount];
                outputMotion.AnimationClipGuid = clip.Guid;
                outputMotion.AnimationClipName = clip.AnimationName;
                // The stored time stays within [0, 0.999]. A non-looping clip held at its end
                // (time equal to duration, so 1.0) is reported as 0.999. The value is a local
                // copy, so callers are unaffected.
                if (normalizedTime >= 1f)
                {
                    normalizedTime = 0.999f;
                }
                else if (normalizedTime < 0f)
                {
                    normalizedTime = 0f;
                }
                // Each entry carries the clip's guid and name together with this time and weight.
                // The count is bumped after writing, so the slot used was the next free one.
                outputMotion.NormalizedTime = normalizedTime;
                outputMotion.Weight = weight;
                outputMotionCount++;
            }
            else
            {
                FillOutputMotionFor(ref animationInput, ref state.BlendTree, normalizedTime, weight, ref outputMotions, ref outputMotionCount);
            }
        }

        /// <summary>
        /// Emits one child of a blend tree. A non-negative ChildAnimationIndexes entry is a clip
        /// index into the current clip array, and a negative one means the child is the nested tree
        /// at the same position in ChildBlendTrees.
        /// </summary>
        private void FillOutputMotionFor(ref AnimationInput animationInput, ref BlendTree blendTree, int motionIndex, float normalizedTime, float weight, 
            ref OutputMotion[] outputMotions, ref byte outputMotionCount)
        {
            var animationIndex = blendTree.ChildAnimationIndexes[motionIndex];
            if (animationIndex >= 0)
            {
                AnimatorClip[] clips;
                if (animationInput.AnimatorControllerOverrideIndex >= 0)
                {
                    clips = AllOverrideController[animationInput.AnimatorControllerOverrideIndex].OverrideClips;
                }
                else
                {
                    clips = AllControllers[animationInput.AnimatorControllerIndex].AllClips;
                }

                // Override clip arrays are indexed with the base controller's clip indexes,
                // exactly as for plain states.
                ref var clip = ref clips[animationIndex];
                if (outputMotionCount >= outputMotions.Length)
                {
                    Array.Resize(ref outputMotions, (outputMotionCount + 1) * 2);
                }

                // Apply the frame to output motion array of the animation input
                ref var outputMotion = ref outputMotions[outputMotionCount];
                outputMotion.AnimationClipGuid = clip.Guid;
                outputMotion.AnimationClipName = clip.AnimationName;
                if (normalizedTime >= 1f)
                {
                    normalizedTime = 0.999f;
                }
                else if (normalizedTime < 0f)
                {
                    normalizedTime = 0f;
                }
                outputMotion.NormalizedTime = normalizedTime;
                outputMotion.Weight = weight;
                outputMotionCount ++;
            }
            else
            {
                // Recursion passes the child's weight as the nested tree's parent weight, so
                // weights multiply down the hierarchy.
                FillOutputMotionFor(ref animationInput, ref blendTree.ChildBlendTrees[motionIndex], normalizedTime, weight, ref outputMotions, ref outputMotionCount);
            }
        }

        /// <summary>
        /// Length of a blend tree as the weighted average of its children's lengths, using the same
        /// weighting as output so that time advances consistently with what is shown.
        /// </summary>
        private float ComputeBlendDuration(ref AnimationInput animationInput, ref BlendTree blendTree)
        {
            // Overwritten by every branch of the 1D case, since the value is either at or below
            // the first threshold, below the last, or at or above it.
            var duration = -1f;
            switch (blendTree.BlendType)
            {
                case BlendTreeType.Simple1D:
                    float parameterValue = animationInput.ParameterValues[blendTree.BlendParameter];
                    var lastIndex = blendTree.ChildMotions.Length - 1;
                    if (parameterValue <= blendTree.ChildMotions[0].Threshold)
                    {
                        // Blend with first element only
                        duration = ComputeBlendDuration(ref animationInput, ref blendTree, 0);
                    }
                    else if (parameterValue < blendTree.ChildMotions[lastIndex].Threshold)
                    {
                        // Blend between 2 elements
                        for (int i = 0; i + 1 < blendTree.ChildMotions.Length; i++)
                        {
                            var next = blendTree.ChildMotions[i + 1].Threshold;
                            if (parameterValue <= next)
                            {
                                var prev = blendTree.ChildMotions[i].Threshold;
                                // Same pairing as the output path. For example, with child lengths
                                // 1 s and 2 s and value 2 on thresholds [0, 1, 3], each child gets
                                // weight 0.5, giving 1.5 s.
                                var nextWeight = next > prev ? ((parameterValue - prev) / (next - prev)) : 1.0f;
                                var prevWeight = 1.0f - nextWeight;
                                var duration1 = 0f;
                                var duration2 = 0f;
                                if (prevWeight > 0.0f)
                                {
                                    duration1 = ComputeBlendDuration(ref animationInput, ref blendTree, i);
                                }
                                if (nextWeight > 0.0f)
                                {
                                    duration2 = ComputeBlendDuration(ref animationInput, ref blendTree, i + 1);
                                }

                                // The two weights sum to 1, so this is the plain weighted average
                                // of the pair.
                                duration = (duration1 * prevWeight + duration2 * nextWeight) / (prevWeight + nextWeight);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Blend with last element only (or even clamp it there for lazy executions!)
                        duration = ComputeBlendDuration(ref animationInput, ref blendTree, lastIndex);
                    }
                    break;
                case BlendTreeType.SimpleDirectional2D:
                case BlendTreeType.FreeformDirectional2D:
                    // A slot is held while the child durations are computed, because nested 2D
                    // trees take deeper slots.
                    var weightCollectionIndex = nextFreeWeightCollectionIndex++;
                    ref var weightCollection = ref weightCollections[weightCollectionIndex];
                    weightCollection.Resize(blendTree.ChildMotions.Length);
                    var x = animationInput.ParameterValues[blendTree.BlendParameter];
                    var y = animationInput.ParameterValues[blendTree.BlendParameterY];

                    // Compute contribution band for each children motion
                    Vector2 input = new Vector2(x, y);
                    FillGradientBandsInPolarSpaceWeightFor(ref input, ref blendTree, ref weightCollection);

                    // Recursively fill motions based on contribution band (from all children notion)
                    float totalBlendDurationWeight = 0f;
                    float totalBlendDuration = 0f;
                    for (int idx = 0; idx < blendTree.ChildMotions.Length; idx++)
                    {
                        // Raw band weights, not multiplied by any parent weight. The parent
                        // combines this tree's result itself.
                        var childMotionWeight = weightCollection.Weights[idx];
                        if (childMotionWeight > 0f)
                        {
                            var childDuration = ComputeBlendDuration(ref animationInput, ref blendTree, idx);
                            totalBlendDuration += childDuration * childMotionWeight;
                            totalBlendDurationWeight += childMotionWeight;
                        }
                    }

                    // A zero total gives 0 s. The division also keeps the result an average if the
                    // weights do not sum exactly to 1.
                    duration = totalBlendDurationWeight > 0f ? totalBlendDuration / totalBlendDurationWeight : 0f;
                    // Release Weight collection for this iteration
                    nextFreeWeightCollectionIndex--;
                    break;
                // Same as the polar case, with Cartesian band weights.
                case BlendTreeType.FreeformCartesian2D:
                    weightCollectionIndex = nextFreeWeightCollectionIndex++;
                    ref var weightCollection2 = ref weightCollections[weightCollectionIndex];
                    weightCollection2.Resize(blendTree.ChildMotions.Length);
                    var x2 = animationInput.ParameterValues[blendTree.BlendParameter];
                    var y2 = animationInput.ParameterValues[blendTree.BlendParameterY];

                    // Compute contribution band for each children motion
                    Vector2 input2 = new Vector2(x2, y2);
                    FillCartesianGradientBandsWeightFor(ref input2, ref blendTree, ref weightCollection2);

                    // Recursively fill motions based on contribution band (from all children notion)
                    float totalBlendDurationWeight2 = 0f;
                    float totalBlendDuration2 = 0f;
                    for (int idx = 0; idx < blendTree.ChildMotions.Length; idx++)
                    {
                        var childMotionWeight = weightCollection2.Weights[idx];
                        if (childMotionWeight > 0f)
                        {
                            var childDuration = ComputeBlendDuration(ref animationInput, ref blendTree, idx);
                            totalBlendDurationWeight2 += childMotionWeight;
                            totalBlendDuration2 += childDuration * childMotionWeight;
                        }
                    }

                    duration = totalBlendDurationWeight2 > 0f ? totalBlendDuration2 / totalBlendDurationWeight2 : 0f;
                    // Release Weight collection for this iteration
                    nextFreeWeightCollectionIndex--;
                    break;
                // Direct trees and any other unknown type throw here too, so a state using them
                // fails as soon as its duration is computed.
                case BlendTreeType.Direct:
                    throw new NotImplementedException("Blend tree 'Direct' interpolation is not implemented.");
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return duration;
        }


        /// <summary>
        /// Gives the length of one state in seconds and how many updates until it should be
        /// recomputed. The outputs are passed as out parameters so that callers can fill either the
        /// current or the destination fields.
        /// </summary>
        private void UpdateStateDuration(ref AnimationInput animationInput, ref AnimatorState state, out float duration, out int nextUpdateFrame)
        {
            if (state.AnimationClipIndex >= 0)
            {
                AnimatorClip[] clips;
                if (animationInput.AnimatorControllerOverrideIndex >= 0)
                {
                    clips = AllOverrideController[animationInput.AnimatorControllerOverrideIndex].OverrideClips;
                }
                else
                {
                    clips = AllControllers[animationInput.AnimatorControllerIndex].AllClips;
                }
                ref var clip = ref clips[state.AnimationClipIndex];
                // A clip's length is fixed, so no refresh is scheduled.
                duration = clip.DurationInSeconds;
                nextUpdateFrame = -1;
            }
            else
            {
                duration = ComputeBlendDuration(ref animationInput, ref state.BlendTree);
                // 10 updates until the next refresh, counted down in UpdateAnimation. Parameter
                // changes therefore affect a blend tree's length with a delay of up to 10 updates.
                nextUpdateFrame = 10; // Do not update the state duration with blend tree on every frames
            }
        }

        /// <summary>
        /// Length of one blend-tree child: a clip's DurationInSeconds from the override or
        /// controller clip array, or, for a negative clip index, the nested tree's weighted length.
        /// </summary>
        private float ComputeBlendDuration(ref AnimationInput animationInput, ref BlendTree blendTree, int motionIndex)
        {
            var animationIndex = blendTree.ChildAnimationIndexes[motionIndex];
            if (animationIndex >= 0)
            {
                // Retrieve the animation clip name associated with this state
                AnimatorClip[] clips;
                if (animationInput.AnimatorControllerOverrideIndex >= 0)
                {
                    clips = AllOverrideController[animationInput.AnimatorControllerOverrideIndex].OverrideClips;
                }
                else
                {
                    clips = AllControllers[animationInput.AnimatorControllerIndex].AllClips;
                }

                ref var clip = ref clips[animationIndex];
                return clip.DurationInSeconds;
            }
            else
            {
                return ComputeBlendDuration(ref animationInput, ref blendTree.ChildBlendTrees[motionIndex]);
            }
        }
            
        /// <summary>
        /// A reusable weight buffer. It is a struct, so it is always reached by ref into
        /// weightCollections, which makes the array reassignment in Resize stick in the stack slot.
        /// </summary>
        private struct WeightCollection
        {
            public float[] Weights;
            
            /// <summary>
            /// Only grows, reallocating without copying old values. Callers fill every entry they
            /// read before reading it.
            /// </summary>
            public void Resize(int newLength)
                {
                if (Weights == null || Weights.Length < newLength)
                    {
                    Weights = new float[newLength];
                }
            }
        }

        /// <summary>
        /// Polar gradient bands: for each sample, its weight is the smallest band value over all
        /// other samples, then all weights are normalized by their sum. Each band measures how far
        /// the input has moved from the sample toward the other sample, combining relative radius
        /// and signed angle.
        /// </summary>
        private void FillGradientBandsInPolarSpaceWeightFor(ref Vector2 input, ref BlendTree blendTree, ref WeightCollection weights)
        {
            var weightTotal = 0f;
            // The input's distance from the origin is compared with each sample's distance, so
            // radial and angular offsets are handled separately.
            var magnitude = input.magnitude;
            var motionCount = blendTree.ChildMotions.Length;
            for (int i1 = 0; i1 < motionCount; i1++)
            {
                ref Vector2 pos1 = ref blendTree.ChildMotions[i1].Position;
                var magnitudeMotion1 = pos1.magnitude;
                var w = 1f;
                for (int i2 = 0; i2 < motionCount; i2++)
                {
                    // Skip the same sample point
                    if (i2 != i1)
                    {
                        // Compute the falloff (angular and distance based) of the gradient band for the sample using the secondary samples
                        ref Vector2 pos2 = ref blendTree.ChildMotions[i2].Position;
                        var magnitudeMotion2 = pos2.magnitude;

                        // Radii are scaled by the mean of the two samples' radii, making the
                        // radial term relative rather than absolute.
                        var maxMagnitude = (magnitudeMotion2 + magnitudeMotion1) * 0.5f;
                        // Relative radial offset of the input from sample i1: 0 when the input
                        // lies on i1's circle.
                        var t = (magnitude - magnitudeMotion1) / maxMagnitude;
                        // Signed angle in degrees from sample i1 to the input. It is doubled below
                        // to weigh direction more than radius.
                        var deltaAngle = Vector2.SignedAngle(pos1, input);

                        // The same relative radial offset, but from sample i1 to sample i2, giving
                        // the band's far end.
                        var weightMotion2 = (magnitudeMotion2 - magnitudeMotion1) / maxMagnitude;
                        var deltaAngleMotion2 = Vector2.SignedAngle(pos1, pos2);

                        Vector2 c;
                        c.x = t;
                        c.y = deltaAngle * 2;

                        Vector2 c2;
                        c2.x = weightMotion2;
                        c2.y = deltaAngleMotion2 * 2;

                        var sqrDistMotion2 = Vector2.Dot(c2, c2);
                        // Projection of the input's offset onto the offset toward i2, as a
                        // fraction: 0 at i1 and 1 at i2.
                        var contributionWeight = Vector2.Dot(c, c2) / sqrDistMotion2;
                        contributionWeight = 1.0f - contributionWeight;
                        // Clamped to [0, 1], so inputs beyond either end do not go negative or
                        // exceed full weight.
                        contributionWeight = Mathf.Clamp(contributionWeight, 0, 1);
                        // Taking the minimum lets the nearest competing sample limit the weight.
                        // When the input sits exactly on sample i1, every band for i1 is 1 while
                        // the bands of the others toward i1 are 0, so i1 gets all the weight.
                        w = Mathf.Min(contributionWeight, w);
                    }
                }

                // Update weight of this sample point
                weights.Weights[i1] = w;

                // Sum the weight until next normalization loop
                weightTotal += w;
            }

            // Normalize the weight
            for (int i = 0; i < blendTree.ChildMotions.Length; i++)
            {
                // After normalization the weights sum to 1 when the total is positive.
                weights.Weights[i] = weights.Weights[i] / weightTotal;
            }
        }

        /// <summary>
        /// Cartesian gradient bands: like the polar version, but each band is the input's
        /// projection onto the straight segment between two sample positions. For example, samples
        /// at (0,0) and (2,0) with input (0.5,0) give 0.75 and 0.25, which already sum to 1.
        /// </summary>
        private void FillCartesianGradientBandsWeightFor(ref Vector2 input, ref BlendTree blendTree, ref WeightCollection weights)
        {
            var weightTotal = 0f;
            var motionCount = blendTree.ChildMotions.Length;
            for (int i1 = 0; i1 < motionCount; i1++)
            {
                ref Vector2 pos1 = ref blendTree.ChildMotions[i1].Position;
                var w = 1f;
                // Offset of the input from sample i1, reused for every competing sample.
                var componentMotion1 = (input - pos1);
                for (int i2 = 0; i2 < motionCount; i2++)
                {
                    // Skip the same sample point
                    if (i2 != i1)
                    {
                        // Compute the falloff (distance based) of the gradient band for the sample using the secondary samples
                        ref Vector2 pos2 = ref blendTree.ChildMotions[i2].Position;

                        var componentMotion2 = (pos2 - pos1);

                        var sqrDistMotion2 = Vector2.Dot(componentMotion2, componentMotion2);
                        // The fraction of the way from i1 to i2 that the input lies along that
                        // segment: 0.5 / 2 = 0.25 in the example above, giving weight 0.75.
                        var contributionWeight = Vector2.Dot(componentMotion1, componentMotion2) / sqrDistMotion2;
                        contributionWeight = 1.0f - contributionWeight;
                        contributionWeight = Mathf.Clamp(contributionWeight, 0, 1);
                        w = Mathf.Min(contributionWeight, w);
                    }
                }

                // Update weight of this sample point
                weights.Weights[i1] = w;

                // Sum the weight until next normalization loop
                weightTotal += w;
            }

            // Normalize the weight
            for (int i = 0; i < blendTree.ChildMotions.Length; i++)
            {
                // Dividing by the total makes the weights sum to 1 when several samples share the
                // space.
                weights.Weights[i] = weights.Weights[i] / weightTotal;
            }
        }
        #endregion

        #region Debug features
        /// <summary>
        /// Calls to this method are kept only when ENABLE_ANIM_LOG is defined, and its body does
        /// nothing.
        /// </summary>
        [Conditional("ENABLE_ANIM_LOG")]
        private void DebugLog(string message)
        {
        }
        #endregion
    }
}
