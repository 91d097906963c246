/*
 * Pairs an override controller's name and asset GUID with an AnimatorControllerIndex, per-state
 * average durations and override clips. Its ASSERT-only checks receive the base controller by
 * reference and only log problems, changing no data. CheckStateDuration reads controller.AllStates
 * at the same index as StateAverageDuration, so the two arrays are expected to line up, and
 * CheckClipDuration applies the same one-frame-at-30-fps limit as the base controller's clip
 * check.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
    using System.Diagnostics;
    using System.Collections.Generic;

    [Serializable]
    public struct AnimatorOverrideController
    {
        public string UnityAnimatorOverrideControllerName;
        public Cyrotor.Framework.Guid UnityAnimatorOverrideControllerGuid;
        public int AnimatorControllerIndex;
        public float[] StateAverageDuration;
        public AnimatorClip[] OverrideClips;

        public void Check(ref AnimatorController controller)
        {
        }

        [Conditional("ASSERT")]
        private void CheckStateDuration(ref AnimatorController controller)
        {
            List<string> errors = new List<string>();
            for (int i = 1; i < this.StateAverageDuration.Length; i++)
            {
                // A zero average duration is reported only when the state at the same index also
                // has no exit-time transition. Example: duration 0 with one exit-time transition
                // passes, while duration 0 with no exit-time transitions is listed as Name[i].
                if (this.StateAverageDuration[i] == 0.0f)
                {
                    ref AnimatorState state = ref controller.AllStates[i];
                    bool hasExitTime = false;
                    // The loop stops as soon as one exit-time transition is found.
                    for (int j = 0; !hasExitTime && j < state.Transitions.Length; j++)
                    {
                        hasExitTime |= state.Transitions[j].HasExitTime;
                    }

                    if (!hasExitTime)
                    {
                        errors.Add(string.Format("{0}[{1}]", controller.AllStates[i].StateName, i));
                    }
                }
            }

            if (errors.Count > 0)
            {
                Diagnostics.LogError(string.Format("{0} Invalid state with duration == 0 for '{1}:\n{2}", errors.Count, UnityAnimatorOverrideControllerName, string.Join(", ", errors)));
                return;
            }
            Diagnostics.Log($"State duration is correct for'{UnityAnimatorOverrideControllerName}'.");
        }

        [Conditional("ASSERT")]
        private void CheckClipDuration(ref AnimatorController controller)
        {
            List<string> errors = new List<string>();

            for (int i = 1; i < this.OverrideClips.Length; i++)
            {
                ref AnimatorClip clip = ref this.OverrideClips[i];
                // The limit is 1/30 s, about 0.0333 s, and clips marked IsEmpty are skipped.
                if (clip.IsEmpty == false && clip.DurationInSeconds <= (1 / 30.0f))
                {
                    errors.Add(string.Format("{0}[{1}]", clip.AnimationName, i));
                }
            }

            if (errors.Count > 0)
            {
                Diagnostics.LogError(string.Format("{0} Invalid clip with duration < frame duration for '{1}:\n{2}", errors.Count, UnityAnimatorOverrideControllerName, string.Join(", ", errors)));
                return;
            }
            Diagnostics.Log($"Clip duration is correct for'{UnityAnimatorOverrideControllerName}'.");
        }
    }
}
