/*
 * Drives screen magnification each frame; the steps run from 0.5 to 0.7 under an unmagnified
 * default of 1. The setters choose the enabled factor, either from the serialized steps or as a
 * free value. Update springs the current factor toward the enabled or disabled target, clamps the
 * viewport offset to 0 through 1 minus the enabled factor, and passes both to VirtualScreen.
 * Turning magnification on places the offset from the virtual mouse position.
 */
using UnityEngine;
using Cyrotor.Mercury.Input;
using System;
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.UI.Magnification
{
    public class VirtualScreenController : MonoBehaviour
    {
        public event Action OnDisableMagnification;
        
        [SerializeField] float defaultScreenMagnification = 1f;
        public float MagnifyingFactorWhenEnabled { get; private set; } = 0.7f;
        public float MagnifyingFactorWhenDisabled { get; private set; } = 1f;

        [SerializeField] float[] magnifyingFactorStepsValue = new float[] { 0.5f, 0.6f, 0.7f};
        public int MagnifyingStepCount => magnifyingFactorStepsValue.Length;
        
		public bool IsMagnifying { get; private set; }

        public InteractionDevice_LeanTouchDrivenMouse VirtualMouse;
		
        public void ToggleMagnification(bool state)
        {
            var oldState = IsMagnifying;
            IsMagnifying = state;

            if(IsMagnifying && !oldState && VirtualMouse != null)
            {
                // Runs only on the off-to-on transition, so enabling again while already on does
                // not move the view back under the mouse.
                viewportTranslation = CalculateVirtualScreenPositionBasedOnMousePosition(VirtualMouse.IdealPositionForVirtualScreen, MagnifyingFactorWhenEnabled);
            }
        }

        /// <summary>
        /// An index outside the steps falls back to the default factor, which SetMagnifyingFactor
        /// treats as turning magnification off.
        /// </summary>
        public void SetMagnificationLevel(int level)
        {
            if (level < 0 || level >= magnifyingFactorStepsValue.Length)
            {
                SetMagnifyingFactor(defaultScreenMagnification);
                return;
            }

            SetMagnifyingFactor(magnifyingFactorStepsValue[level]);
        }

        public void SetMagnifyingFactor(float magnifyingFactor)
        {
            // Example with steps 0.5, 0.6, 0.7 and default 1: a request of 1 clamps to 1 and
            // exceeds the last step 0.7. It then fires OnDisableMagnification, switches off and
            // stores 0.7 for the next enable. A request of 0.4 clamps to 0.5 and stays on. The
            // steps must ascend, since the first acts as the minimum and the last as the maximum.
            MagnifyingFactorWhenEnabled = Mathf.Clamp(magnifyingFactor, magnifyingFactorStepsValue[0], defaultScreenMagnification);
            var highestMagnification = MagnifyingStepCount - 1;
            if (MagnifyingFactorWhenEnabled > magnifyingFactorStepsValue[highestMagnification])
            {
                OnDisableMagnification?.Invoke();
                ToggleMagnification(false);
                MagnifyingFactorWhenEnabled = magnifyingFactorStepsValue[highestMagnification];
            }
        }

        static Vector2 CalculateVirtualScreenPositionBasedOnMousePosition(Vector2 mousePosition, float magnifyingFactor)
        {
            // Flip Y
            mousePosition.y = Screen.height - mousePosition.y;

            var relativeMousePosition = new Vector2(
                Mathf.InverseLerp(0f, Screen.width, (float)mousePosition.x), 
                Mathf.InverseLerp(0f, Screen.height, (float)mousePosition.y));

            // Example: a mouse at the screen centre with factor 0.7 gives (0.5, 0.5) × 0.3 =
            // (0.15, 0.15), the middle of the allowed offset range.
            var viewportFactor = 1f - magnifyingFactor;
            return relativeMousePosition * viewportFactor;
        }

        float magnifyingFactor = 1f;

        void UpdateMagnification()
        {
            targetMagnifyingFactor = IsMagnifying ? MagnifyingFactorWhenEnabled : MagnifyingFactorWhenDisabled;
            SpringToTarget();
            // Keeps the animated factor within the step range even while the spring is moving.
            magnifyingFactor = Mathf.Clamp(magnifyingFactor, magnifyingFactorStepsValue[0], defaultScreenMagnification);
        }

        /// <summary>
        /// Closed-form step of a critically damped spring with rate springFactor, where pos is the
        /// offset from rest. It advances the state exactly by dt, so the motion settles without
        /// oscillating and does not depend on frame rate.
        /// </summary>
        static void SpringLerpUpdate(ref float pos, ref float vel, float springFactor, float dt)
        {
            float damper = vel + springFactor * pos;
            float expTerm = Mathf.Exp(-springFactor * dt);
            float newPos = (pos + damper * dt) * expTerm;

            float newVel = -springFactor * newPos + damper * expTerm;
            pos = newPos;
            vel = newVel;
        }

        static void SpringLerp(ref float pos, ref float vel, float target, float springFactor, float dt)
        {
            // Shifts into coordinates where the target is zero, steps the spring there, and shifts
            // back.
            float offsetPos = pos - target;
            SpringLerpUpdate(ref offsetPos, ref vel, springFactor, dt);
            pos = target + offsetPos;
        }

        [SerializeField] float springFactor = 10f;
        float springVelocity;
        float targetMagnifyingFactor = 1f;

        void SpringToTarget()
        {
            targetMagnifyingFactor = IsMagnifying ? MagnifyingFactorWhenEnabled : MagnifyingFactorWhenDisabled;
            SpringLerp(ref magnifyingFactor, ref springVelocity, targetMagnifyingFactor, springFactor, Time.deltaTime);
        }

        #region Translation
        Vector2 viewportTranslation, viewportTranslationInterpolation;

        public void TranslateViewportByDelta(Vector2 translationDelta)
        {
            viewportTranslation += translationDelta;
        }

        void UpdateTranslation()
        {
            // The bounds come from the enabled factor, not the animated one, so the offset range
            // matches the fully magnified view. Example: at 0.7, both axes are limited to 0
            // through 0.3.
            viewportTranslation.x = Mathf.Clamp(viewportTranslation.x, 0, MaxTranslationBounds);
            viewportTranslation.y = Mathf.Clamp(viewportTranslation.y, 0, MaxTranslationBounds);

            viewportTranslationInterpolation = (viewportTranslation) / MaxTranslationBounds;
        }

        public float MaxTranslationBounds => 1f - MagnifyingFactorWhenEnabled;

        #endregion

        public static VirtualScreenController Instance;

        void Awake()
        {
            // Starts the offset at the middle of its range, (0.15, 0.15) for the initial 0.7.
            viewportTranslation = Vector2.one * MaxTranslationBounds / 2f;
            Instance = this;
        }

        void Update()
        {
            UpdateMagnification();
            UpdateTranslation();

            // Runs after both updates so VirtualScreen receives this frame's factor and clamped
            // offset.
            VirtualScreen.SetMagnifyingFactor(magnifyingFactor, viewportTranslation, true);
        }
    }
}
