/*
 * Describes one baked animator controller as flat arrays of states, clips, parameters, state
 * machines and any-state transitions, and prepares them for lookups at runtime. Initialize must
 * run before GetParameterIndex is used: it fills the name hashes with Unity's
 * Animator.StringToHash, then walks each blend-tree state and turns its blend parameter names into
 * indices through GetParameterIndex. That binary search works only because AllParameters is
 * already stored in ascending hash order, since Initialize hashes but never sorts. The private
 * checks carry the ASSERT conditional and only log errors about ordering or durations, without
 * changing data.
 */
namespace Cyrotor.Mercury.Animation
{
    using System.Collections.Generic;
    using System;
    using System.Diagnostics;

    [System.Serializable]
    public struct AnimatorController
    {
        /// <summary>
        /// Animator controller asset unique identifier
        /// </summary>
        public Cyrotor.Framework.Guid AnimatorControllerGuid;
        /// <summary>
        /// Animator controller Asset name
        /// </summary>
        public string AnimatorControllerName;
        /// <summary>
        /// All state of the controller
        /// </summary>
        public AnimatorState[] AllStates;
        /// <summary>
        /// All clips of the controller
        /// </summary>
        public AnimatorClip[] AllClips;
        /// <summary>
        /// All parameters of the controller
        /// </summary>
        public AnimatorParameter[] AllParameters;
        /// <summary>
        /// All state machine of the controller
        /// </summary>
        public AnimatorStateMachine[] AllStateMachines;
        /// <summary>
        /// Transition that are set on AnyState
        /// </summary>
        public AnimatorTransition[] AnyStateTransitions;
        /// <summary>
        /// Default controller parameter values.
        /// </summary>
        public float[] AllDefaultParameterValues;

        /// <summary>
        /// Initialize animator controller
        /// </summary>
        public void Initialize()
        {
            // Parameter hashes are computed first because the blend-tree pass in the next loop
            // searches AllParameters by hash; swapping the two loops would search hashes that
            // Initialize has not yet set.
            for (int i = 0; i < this.AllParameters.Length; i++)
            {
                ref AnimatorParameter animatorParameter = ref this.AllParameters[i];
                animatorParameter.ParameterNameHash = UnityEngine.Animator.StringToHash(animatorParameter.ParameterName);
            }

            for (int i = 0; i < this.AllStates.Length; i++)
            {
                ref AnimatorState animatorState = ref this.AllStates[i];
                animatorState.StateNameHash = UnityEngine.Animator.StringToHash(animatorState.StateName);
                animatorState.TagHash = UnityEngine.Animator.StringToHash(animatorState.Tag);
                animatorState.GlobalStateNameHash = UnityEngine.Animator.StringToHash(animatorState.GlobalStateName);

                // A negative clip index marks a state driven by a blend tree rather than a single
                // clip, so only those states get their blend parameter names resolved;
                // warnIfNotDefined is true only for the root tree.
                if (animatorState.AnimationClipIndex < 0)
                    this.SetBlendTreeParameter(ref animatorState.BlendTree, ref animatorState, true);
            }
        }

        /// <summary>
        /// Returns the index in AllParameters whose ParameterNameHash equals parameterHash, or -1.
        /// Example with hashes [-5, 3, 9] looking for 9: l=0, r=3, m=1 (3 &lt; 9) so l=2; m=2
        /// matches and 2 is returned. Looking for 4 ends with l=r=2 and returns -1. With duplicate
        /// hashes any matching index may come back, and an empty array returns -1 at once.
        /// </summary>
        public int GetParameterIndex(int parameterHash)
        {
            //Binary search because parameter array is sorted by hashs
            AnimatorParameter[] parameters = this.AllParameters;
            int l = 0;
            int r = parameters.Length;
            // r is an exclusive bound, so m always lies in [l, r) and setting r = m drops m from
            // the range without subtracting one.
            while (l < r)
            {
                int m = (l + r) / 2;
                int mhash = parameters[m].ParameterNameHash;
                if (parameterHash == mhash)
                {
                    return m;
                }
                else if (mhash < parameterHash)
                {
                    l = m + 1;
                }
                else
                {
                    r = m;
                }
            }
            return -1;
        }

        /// <summary>
        /// Calls to this and the other checks are dropped at build time unless the ASSERT symbol is
        /// defined. Only the first out-of-order pair is reported, so the log does not say how many
        /// parameters are misplaced.
        /// </summary>
        [Conditional("ASSERT")]
        private void CheckParameterSorting()
        {
            for (int i = 1; i < this.AllParameters.Length; i++)
            {
                // Equal neighbouring hashes pass, since only a strictly smaller hash counts as out
                // of order.
                if (this.AllParameters[i].ParameterNameHash < this.AllParameters[i - 1].ParameterNameHash)
                {
                    Diagnostics.LogError($"Invalid parameter sorting for '{AnimatorControllerName}'.");
                    return;
                }
            }

            Diagnostics.Log($"Parameters order is correct for '{AnimatorControllerName}'.");
        }

        [Conditional("ASSERT")]
        private void CheckClipSorting()
        {
            for (int i = 1; i < this.AllClips.Length; i++)
            {
                // string.CompareTo uses culture-sensitive ordering, so the expected clip order is
                // the current culture's order of AnimationName rather than ordinal order.
                if (this.AllClips[i].AnimationName.CompareTo(this.AllClips[i-1].AnimationName) < 0)
                {
                    Diagnostics.LogError($"Invalid clip sorting for '{AnimatorControllerName}'.");
                    return;
                }
            }
            Diagnostics.Log($"Clips order is correct for '{AnimatorControllerName}'.");
        }


        [Conditional("ASSERT")]
        private void CheckStateDuration()
        {
            // Unlike the sorting checks, this one collects every offending state, written as
            // Name[index], before logging a single error.
            List<string> errors = new List<string>();

            for (int i = 1; i < this.AllStates.Length; i++)
            {
                // The exact comparison flags only a duration of precisely zero; a tiny positive
                // value passes.
                if (this.AllStates[i].MotionAverageDuration == 0.0f)
                {
                    errors.Add(string.Format("{0}[{1}]", this.AllStates[i].StateName, i));
                }
            }

            if (errors.Count > 0)
            {
                Diagnostics.LogError("Invalid state with duration == 0 for '" + AnimatorControllerName + ":\n" + string.Join(", ", errors));
                return;
            }
            Diagnostics.Log($"State duration is correct for '{AnimatorControllerName}'.");
        }

        [Conditional("ASSERT")]
        private void CheckExitTimeWithConditions()
        {
            List<string> errors = new List<string>();
            List<int> transitionWithNotExitTime = new List<int>();

            for (int i = 1; i < this.AllStates.Length; i++)
            {
                ref AnimatorState state = ref this.AllStates[i];
                if (state.MotionIsLooping == false)
                {
                    // previousTime holds the first exit time seen (-1 meaning none yet),
                    // hasCoherentExitTime drops to false once another exit time differs, and
                    // hasNoExitTimeTransition becomes true if any exit-time transition has no
                    // conditions. A state is reported only when its exit times disagree and every
                    // exit-time transition has conditions. Example: exit times 0.8 and 0.9, both
                    // with conditions, is reported; add a conditionless exit-time transition and
                    // it is not.
                    bool hasNoExitTimeTransition = false;
                    bool hasCoherentExitTime = true;
                    float previousTime = -1.0f;
                    for (int j = 0; j < state.Transitions.Length; j++)
                    {
                        ref AnimatorTransition transition = ref state.Transitions[j];
                        if (transition.HasExitTime)
                        {
                            if (previousTime < 0.0f)
                            {
                                previousTime = transition.ExitTime;
                            }

                            if (previousTime != transition.ExitTime)
                            {
                                hasCoherentExitTime = false;
                            }

                            // A null and an empty Conditions array both count as an unconditional
                            // exit.
                            if (transition.Conditions == null || transition.Conditions.Length == 0)
                            {
                                hasNoExitTimeTransition = true;
                            }
                        }
                    }

                    if (!hasNoExitTimeTransition && !hasCoherentExitTime)
                    {
                        errors.Add(string.Format("{0}[{1}][{2}, {3}]\n", this.AllStates[i].StateName, i, hasNoExitTimeTransition, hasCoherentExitTime));
                        transitionWithNotExitTime.Clear();
                    }
                }
            }

            if (errors.Count > 0)
            {
                Diagnostics.LogError(string.Format("{0} Invalid state with exit time and conditions for '{1}:\n{2}", errors.Count, AnimatorControllerName, string.Join(", ", errors)));
                return;
            }
            Diagnostics.Log($"State do not have exit time and condition for'{AnimatorControllerName}'.");
        }

        [Conditional("ASSERT")]
        private void CheckClipDuration()
        {
            List<string> errors = new List<string>();

            for (int i = 1; i < this.AllClips.Length; i++)
            {
                ref AnimatorClip clip = ref this.AllClips[i];
                // 1 / 30.0f is one frame at 30 frames per second, about 0.0333 s: a clip of 0.03 s
                // is flagged, 0.05 s is not, and clips marked IsEmpty are skipped whatever their
                // duration.
                if (clip.IsEmpty == false && clip.DurationInSeconds <= (1 / 30.0f))
                {
                    errors.Add(string.Format("{0}[{1}]", clip.AnimationName, i));
                }
            }

            if (errors.Count > 0)
            {
                Diagnostics.LogError(string.Format("{0} Invalid clip with duration < frame duration for '{1}:\n{2}", errors.Count, AnimatorControllerName, string.Join(", ", errors)));
                return;
            }
            Diagnostics.Log($"Clip duration is correct for'{AnimatorControllerName}'.");
        }

        /// <summary>
        /// Resolves the blend parameter names of a tree and all its children into indices in
        /// AllParameters, so it needs the parameter hashes set by Initialize. warnIfNotDefined is
        /// true only at the root: children stay silent about names that are not set, yet an X name
        /// that cannot be found is still reported at any depth.
        /// </summary>
        private void SetBlendTreeParameter(ref BlendTree blendTree, ref AnimatorState animatorState, bool warnIfNotDefined)
        {
            // These four types read an X parameter; other blend types skip name resolution but are
            // still marked as defined and still have their children visited.
            if (blendTree.BlendType == BlendTreeType.FreeformCartesian2D ||
                blendTree.BlendType == BlendTreeType.FreeformDirectional2D ||
                blendTree.BlendType == BlendTreeType.Simple1D ||
                blendTree.BlendType == BlendTreeType.SimpleDirectional2D)
            {
                string stateName = blendTree.BlendParameterName;
                if (string.IsNullOrEmpty(stateName) == false)
                {
                    blendTree.BlendParameter = this.GetParameterIndex(UnityEngine.Animator.StringToHash(stateName));
                    if (blendTree.BlendParameter < 0)
                    {
                        Diagnostics.LogError($"In {AnimatorControllerName} unable to find ({blendTree.BlendParameterName}) blend parameter asked by state {animatorState.GlobalStateName}");
                        // An unknown parameter falls back to index 0 instead of keeping -1, so
                        // later reads index a real parameter slot.
                        blendTree.BlendParameter = 0;
                    }
                }
                else if (warnIfNotDefined)
                {
                    Diagnostics.LogError($"In {AnimatorControllerName} Blend parameter is not defined for state {animatorState.GlobalStateName} that use a blend tree.");
                }
            }

            // Only the 2D types also read a Y parameter; Simple1D is absent from this list.
            if (blendTree.BlendType == BlendTreeType.FreeformCartesian2D ||
                blendTree.BlendType == BlendTreeType.FreeformDirectional2D ||
                blendTree.BlendType == BlendTreeType.SimpleDirectional2D)
            {
                string variableYName = blendTree.BlendParameterYName;
                if (string.IsNullOrEmpty(variableYName) == false)
                {
                    blendTree.BlendParameterY = this.GetParameterIndex(UnityEngine.Animator.StringToHash(variableYName));
                    if (blendTree.BlendParameterY < 0)
                    {
                        if (warnIfNotDefined)
                            Diagnostics.LogError($"In {AnimatorControllerName} unable to find ({blendTree.BlendParameterYName}) blend parameter Y asked by state {animatorState.GlobalStateName}");
                        // As with X, an unknown Y name falls back to 0, but here the error is
                        // logged only at the root level.
                        blendTree.BlendParameterY = 0;
                    }
                }
                else if (warnIfNotDefined)
                {
                    Diagnostics.LogError($"In {AnimatorControllerName} Blend parameter Y is not defined for state {animatorState.GlobalStateName} that use a blend tree.");
                }
            }

            // Set even when a name was missing or unresolved, so it records that this pass ran
            // rather than that the indices point at the intended parameters.
            blendTree.BlendTreeParameterIndexDefined = true;

            // A null ChildBlendTrees counts as no children; each child is passed by ref so the
            // resolved indices are written into the stored tree.
            int count = blendTree.ChildBlendTrees?.Length ?? 0;
            for (int i = 0; i < count; i++)
                this.SetBlendTreeParameter(ref blendTree.ChildBlendTrees[i], ref animatorState, false);
        }
    }
}
