/*
 * Moves a value from an origin toward a target through getter and setter delegates supplied by the
 * caller. Each SpecificUpdate call adds Time.deltaTime and writes Interpolate(origin, target,
 * curve(time / duration)). Load must run first to store the delegates and set origin and target to
 * the current value; Unload drops the delegates. The duration is either computed as distance
 * divided by speed or passed in directly. Subclasses supply the distance and the interpolation for
 * float, Vector3, Color and UIGradient; for reference types, stored origins and targets are cloned
 * through ICloneable.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [Serializable]
    public abstract class FuzzyAnimator
    {
    }

    [Serializable]
    public abstract class FuzzyAnimator<T> : FuzzyAnimator
    {
        /// <summary>
        /// With the default speed, distance / speed is close to zero, so a speed-based animation
        /// completes almost at once.
        /// </summary>
        [SerializeField] protected float speed = float.MaxValue;
        /// <summary>
        /// The default linear curve makes the interpolation ratio equal to the elapsed fraction of
        /// the duration.
        /// </summary>
        [SerializeField] protected AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// When set, reaching the target rewinds time by one duration instead of finishing.
        /// </summary>
        [SerializeField] protected bool loop;
        private Func<T> targetAccessor;
        private Action<T> targetMutator;
        private T origin;
        private T target;
        private float duration;
        private float time;

        public event Action Complete;
        public float Speed
        {
            get => this.speed;
            set => this.speed = value;
        }

        public AnimationCurve Curve
        {
            get => this.curve;
            set => this.curve = value;
        }

        public T Target => target;
        public T Origin => origin;
        public bool InProgress { get; private set; }

        protected abstract float ComputeDistance(T origin, T target);
        protected abstract T Interpolate(T origin, T target, float ratio);

        /// <summary>
        /// Starts animating the value to the absolute value targeted.
        /// </summary>
        /// <param name="value">Final value of the animation to target. Must be absolute.</param>
        public void AnimateTo(T value, bool instant = false)
        {
            if (instant)
            {
                // The instant path writes the value through the setter at once and leaves nothing
                // to animate.
                this.SetOrigin(value);
                this.SetTarget(value);
                this.targetMutator.Invoke(value);
                this.InProgress = false;
                return;
            }
            
            // The origin is the current value read through the getter, so retargeting
            // mid-animation continues from where the value is now.
            this.SetTarget(value);
            this.SetOrigin(this.targetAccessor.Invoke());

            // Example: a distance of 10 at speed 5 gives a 2-second animation. A distance of 0
            // gives a duration of 0, and SpecificUpdate then uses a ratio of 1.
            this.duration = this.ComputeDistance(this.origin, this.target) / this.speed;
            this.time = 0;
            this.InProgress = true;
        }

        public void AnimateTo(T value, float duration)
        {
            // Only exactly 0 takes the instant path. A negative duration is stored, and
            // SpecificUpdate treats it as a ratio of 1.
            if (duration == 0)
            {
                this.AnimateTo(value, true);
                return;
            }

            this.SetTarget(value);
            this.SetOrigin(this.targetAccessor.Invoke());
            this.duration = duration;
            this.time = 0;
            this.InProgress = true;
        }

        public void ChangeAnimationTarget(T value)
        {
            // Origin, time and duration are kept, so the remaining part of the run is interpolated
            // toward the new target.
            this.SetTarget(value);
        }

        public void Stop()
        {
            // The value is left where it is, and Complete is not raised.
            this.InProgress = false;
        }

        /// <summary>
        /// Assigns the animator's origin and target to the current state of the targeted property.
        /// Prepares it for an automatic frame-update.
        /// </summary>
        public void Load(Func<T> get, Action<T> set)
        {
            // AnimateTo and SpecificUpdate both call these delegates, so Load has to run before
            // them.
            this.targetAccessor = get;
            this.targetMutator = set;
            var value = this.targetAccessor.Invoke();
            this.SetOrigin(value);
            this.SetTarget(value);
            this.InProgress = false;
        }

        /// <summary>
        /// Resets the animator's origin delegate to null. Prepares it for GC claims.
        /// </summary>
        public void Unload()
        {
            // InProgress is not changed here; Load has to run again before the next AnimateTo.
            this.targetAccessor = null;
            this.targetMutator = null;
        }

        public void SpecificUpdate()
        {
            if (!this.InProgress)
                return;

            // Completion is judged from the value actually read back, and this check runs before
            // time advances.
            var currentValue = this.targetAccessor.Invoke();
            if (this.ComputeDistance(currentValue, this.target) < float.Epsilon)
            {
                if (!loop)
                {
                    this.InProgress = false;
                    this.Complete?.Invoke();
                    return;
                }

                // Looping keeps origin and target and wraps time by one period; for example, time
                // 2.1 with a duration of 2 becomes 0.1.
                time -= duration;
            }

            this.time += Time.deltaTime;

            // Example: at time 0.5 with a duration of 2, the default curve gives 0.25. A duration
            // of zero or less jumps straight to the target.
            float ratio = this.duration > 0.0 ? this.curve.Evaluate(this.time / this.duration) : 1f;
            this.targetMutator.Invoke(this.Interpolate(this.origin, this.target, ratio));
        }

        protected void SetOrigin(T value)
        {
            // Value types are stored as they are, class values are cloned, and for a class that is
            // not cloneable the error is logged and the same reference is stored.
            if (!typeof(T).IsClass)
            {
                this.origin = value;
                return;
            }

            if (value is ICloneable cloneable)
            {
                this.origin = (T)cloneable.Clone();
                return;
            }

            Cyrotor.UI.Diagnostics.LogError("Make sure '{0}' is IClonable. Things might go wrong otherwise.", typeof(T).Name);
            this.origin = value;
        }

        protected void SetTarget(T value)
        {
            // Same rule as SetOrigin, applied to the target.
            if (!typeof(T).IsClass)
            {
                this.target = value;
                return;
            }

            if (value is ICloneable cloneable)
            {
                this.target = (T)cloneable.Clone();
                return;
            }

            Cyrotor.UI.Diagnostics.LogError("Make sure '{0}' is IClonable. Things might go wrong otherwise.", typeof(T).Name);
            this.target = value;
        }
    }


    [Serializable]
    public class FuzzyFloatAnimator : FuzzyAnimator<float>
    {
        public void ShiftAnimation(float delta)
        {
            // Moves both ends by the same delta and keeps the progress ratio; for example, origin
            // 0 and target 10 shifted by 5 become 5 and 15.
            this.SetOrigin(this.Origin + delta);
            this.SetTarget(this.Target + delta);
        }

        protected override float ComputeDistance(float origin, float target)
        {
            return Mathf.Abs(origin - target);
        }

        protected override float Interpolate(float origin, float target, float ratio)
        {
            float output = 0;
            InterpolationUtils.FloatInterpolator.Interpolate(origin, target, ratio, ref output);
            return output;
        }
    }

    [Serializable]
    public class FuzzyVector3Animator : FuzzyAnimator<Vector3>
    {
        protected override float ComputeDistance(Vector3 origin, Vector3 target)
        {
            return Vector3.Distance(origin, target);
        }

        protected override Vector3 Interpolate(Vector3 origin, Vector3 target, float ratio)
        {
            var workingCopy = Vector3.zero;
            InterpolationUtils.Vector3Interpolator.Interpolate(origin, target, ratio, ref workingCopy);
            return workingCopy;
        }
    }

    [Serializable]
    public class FuzzyColorAnimator : FuzzyAnimator<Color>
    {
        protected override float ComputeDistance(Color origin, Color target)
        {
            // The distance is Euclidean over RGBA; for example, opaque black to opaque white is
            // √3, about 1.73.
            var originF = new Vector4(origin.r, origin.g, origin.b, origin.a);
            var targetF = new Vector4(target.r, target.g, target.b, target.a);

            return Vector4.Distance(originF, targetF);
        }

        protected override Color Interpolate(Color origin, Color target, float ratio)
        {
            var workingCopy = Color.clear;
            InterpolationUtils.ColorInterpolator.Interpolate(origin, target, ratio, ref workingCopy);
            return workingCopy;
        }
    }

    [Serializable]
    public class FuzzyGradientAnimator : FuzzyAnimator<UIGradient>
    {
        /// <summary>
        /// Interpolate returns this same instance on every call, so a result held from an earlier
        /// frame changes on the next call.
        /// </summary>
        private UIGradient workingCopy = new();

        /// <summary>
        /// Returns 0 when both gradients have the same keys and speed squared, capped at
        /// float.MaxValue, otherwise. Example:
        /// speed 4 gives 16, and divided by speed that is a 4 second animation.
        /// </summary>
        protected override float ComputeDistance(UIGradient origin, UIGradient target)
        {
            // Mathf.Min brings an overflowed square back down. With the default speed of
            // float.MaxValue, the square is infinity and becomes float.MaxValue, and MaxValue
            // divided by speed gives a 1-second animation.
            float maximumDistance = Mathf.Min(this.speed * this.speed, float.MaxValue);
            bool sameKeys = true;
            // If only one side has alpha keys, the gradients differ; if both sides have none, the
            // keys count as the same.
            if (origin.AlphaKeys != null ^ target.AlphaKeys != null)
                sameKeys = false;
            else if (origin.AlphaKeys != null && target.AlphaKeys != null)
            {
                if (origin.AlphaKeys.Length != target.AlphaKeys.Length)
                    sameKeys = false;
                else
                {
                    for (int index = 0, count = origin.AlphaKeys.Length; index < count; index++)
                    {
                        // Keys are compared by index, so the same keys in a different order count
                        // as different.
                        if (!Mathf.Approximately(origin.AlphaKeys[index].alpha, target.AlphaKeys[index].alpha))
                        {
                            sameKeys = false;
                            break;
                        }
                        else if (!Mathf.Approximately(origin.AlphaKeys[index].time, target.AlphaKeys[index].time))
                        {
                            sameKeys = false;
                            break;
                        }
                    }
                }
            }

            if (!sameKeys)
                return maximumDistance;

            sameKeys = true;
            if (origin.ColorKeys != null ^ target.ColorKeys != null)
                sameKeys = false;
            else if (origin.ColorKeys != null && target.ColorKeys != null)
            {
                if (origin.ColorKeys.Length != target.ColorKeys.Length)
                    sameKeys = false;
                else
                {
                    for (int index = 0, count = origin.ColorKeys.Length; index < count; index++)
                    {
                        // Color keys are compared by index on color and time, following the same
                        // pattern as the alpha pass.
                        if (origin.ColorKeys[index].color != target.ColorKeys[index].color)
                        {
                            sameKeys = false;
                            break;
                        }
                        else if (!Mathf.Approximately(origin.ColorKeys[index].time, target.ColorKeys[index].time))
                        {
                            sameKeys = false;
                            break;
                        }
                    }
                }
            }

            if (!sameKeys)
                return maximumDistance;

            // Returning 0 makes a gradient animation all-or-nothing in distance terms, and
            // SpecificUpdate ends the run once the current gradient matches the target in this
            // sense.
            return 0;
        }

        protected override UIGradient Interpolate(UIGradient origin, UIGradient target, float ratio)
        {
            // The interpolator writes into workingCopy by reference instead of allocating a new
            // gradient.
            InterpolationUtils.GradientInterpolator.Interpolate(origin, target, ratio, ref this.workingCopy);
            return this.workingCopy;
        }
    }
}
