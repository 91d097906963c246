/*
 * Banner button panel with an icon, a tooltip, count labels, a warning overlay and three animated
 * gauges: a current-value arc, a next-value arc and an inner circular gauge. Callers set targets
 * through AnimateGaugeValuesTo and AnimateInnerGaugeValueTo. Each FuzzyFloatAnimator is advanced
 * in SpecificUpdate and passes interpolated values to the refresh callback registered in Load. The
 * next-value arc starts where the current arc ends, so redrawing the current arc also redraws the
 * next arc. FxAnchor and GaugeMainValueAnimator are exposed for effect handlers.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace Cyrotor.Mercury.UI
{
    public class ControlBannerToggle : UIPanel
    {
        [SerializeField]
        private UIToggle toggle;
        public UIToggle Toggle => this.toggle;

        [SerializeField]
        private MercuryTooltip tooltip;
        public MercuryTooltip Tooltip => this.tooltip;

        [SerializeField]
        private UIImage picto;

        [SerializeField]
        private UILabel extraCountLabel;

        [SerializeField]
        private UIRoundImage warningForeground;

        [SerializeField]
        private UITransform fxAnchor;
        public UITransform FxAnchor => this.fxAnchor;

        [SerializeField]
        private UILabel turnCount;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagListeners;
        /// <summary>
        /// Returned by ref so callers change the panel's own struct field, not a copy.
        /// </summary>
        public ref StyleAdditionalTagListeners StyleTagListeners => ref this.styleTagListeners;

        // Gauge

        [Header("Value Gauge")]

        [SerializeField]
        private UISector gaugeCurrentValueGauge;

        [SerializeField]
        private UITransform gaugeCurrentValueMark;

        /// <summary>
        /// Its Complete event is what ControlBannerFxHandler listens to for full-gauge bursts.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator gaugeMainValueAnimator = new FuzzyFloatAnimator();
        public FuzzyFloatAnimator GaugeMainValueAnimator => this.gaugeMainValueAnimator;

        /// <summary>
        /// Last value drawn on the current arc, clamped to 0..1. The initial -1 cannot match any
        /// clamped value, so the first AnimateGaugeValuesTo always starts the animator.
        /// </summary>
        [NonSerialized]
        private float lastGaugeCurrentValue = -1f;

        [Header("Next Value Gauge"), SerializeField]
        private UISector gaugeNextValueGauge;

        [SerializeField]
        private FuzzyFloatAnimator gaugeNextValueAnimator = new FuzzyFloatAnimator();

        [NonSerialized]
        private float lastGaugeNextValue = -1f;

        private static readonly float TwoPi = Mathf.PI * 2f;

        [Header("Inner Gauge"), SerializeField]
        private CircularGauge innerGauge;

        [SerializeField]
        private FuzzyFloatAnimator innerGaugeMainValueAnimator = new FuzzyFloatAnimator();

        public void SetIcon(UITexture pictoTexture)
        {
            this.picto.Texture = pictoTexture;
        }

        public void UpdateGaugesVisibility(bool showCurrentValue, bool showNextValue, bool showInnerValue)
        {
            this.gaugeCurrentValueGauge.enabled = showCurrentValue;
            this.gaugeNextValueGauge.enabled = showNextValue;
            // The current gauge's transform stays visible when either gauge is shown, while each
            // sector's enabled flag follows its own argument.
            this.gaugeCurrentValueGauge.UITransform.VisibleSelf = showCurrentValue || showNextValue;
            this.innerGauge.UITransform.VisibleSelf = showInnerValue;
        }

        public void UpdateWarningForegroundVisibility(bool visible)
        {
            this.warningForeground.UITransform.VisibleSelf = visible;
        }

        public void SetGaugeColor(Color color)
        {
            this.gaugeCurrentValueGauge.Color = color;
        }

        public void SetInnerGaugeColor(Color color)
        {
            this.innerGauge.MainBarColor = color;
        }

        public void SetInnerGaugeStampTag(StaticString tag)
        {
            // Tags are added only once the stamp is loaded; earlier calls are dropped.
            if (this.innerGauge.Stamp.IsLoaded == false)
            {
                return;
            }

            this.innerGauge.Stamp.AddTag(tag);
        }

        public void AnimateGaugeValuesTo(float currentValue, float nextValue, bool instant = false)
        {
            // Compares with the value last drawn, not the animator's target, and skips the
            // animator when they are approximately equal.
            if (Mathf.Approximately(currentValue, this.lastGaugeCurrentValue) == false)
            {
                this.gaugeMainValueAnimator.AnimateTo(currentValue, instant: instant);
            }

            if (Mathf.Approximately(nextValue, this.lastGaugeNextValue) == false)
            {
                this.gaugeNextValueAnimator.AnimateTo(nextValue, instant: instant);
            }
        }

        public void AnimateInnerGaugeValueTo(float currentValue, bool instant = false)
        {
            this.innerGaugeMainValueAnimator.AnimateTo(currentValue, instant: instant);
        }

        public void RefreshTurnCount(int turnCount)
        {
            this.turnCount.Text = Utils.FormatUtils.FormatDuration(turnCount, true);
            this.turnCount.UITransform.VisibleSelf = true;
        }

        public void ClearTurnCount()
        {
            this.turnCount.UITransform.VisibleSelf = false;
        }

        public void SetExtraCountLabel(int value)
        {
            this.extraCountLabel.Text = Utils.FormatUtils.FormatAmount(value, false);
            this.extraCountLabel.UITransform.VisibleSelf = true;
        }

        public void ClearExtraCountLabel()
        {
            this.extraCountLabel.UITransform.VisibleSelf = false;
        }

        protected override void SpecificUpdate()
        {
            this.gaugeMainValueAnimator.SpecificUpdate();
            this.gaugeNextValueAnimator.SpecificUpdate();
            this.innerGaugeMainValueAnimator.SpecificUpdate();
        }

        /// <summary>
        /// The toggle is loaded before base.Load. Each animator receives a getter for the value
        /// currently shown and a callback that draws new values.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();
            base.Load();

            this.styleTagListeners.Reload();

            this.gaugeMainValueAnimator.Load(() => this.lastGaugeCurrentValue, this.RefreshCurrentValueGauge);
            this.gaugeNextValueAnimator.Load(() => this.lastGaugeNextValue, this.RefreshNextValueGauge);
            this.innerGaugeMainValueAnimator.Load(() => this.innerGauge.MainValue, this.RefreshCurrentValueInnerGauge);
        }

        /// <summary>
        /// Tears down in the reverse order of Load, with base.Unload last.
        /// </summary>
        protected override void Unload()
        {
            this.gaugeMainValueAnimator.Unload();
            this.gaugeNextValueAnimator.Unload();
            this.innerGaugeMainValueAnimator.Unload();

            this.styleTagListeners.Unload();

            base.Unload();
        }

        private void RefreshCurrentValueGauge(float currentValue)
        {
            currentValue = Mathf.Clamp01(currentValue);

            // The arc covers a fraction of a full turn. For example, with 0.25 and a start angle
            // of 0, the thickness is π/2 and the mark's z rotation becomes -90 degrees. The sign
            // is flipped when converting radians to degrees.
            this.gaugeCurrentValueGauge.AngularThicknessInRadians = TwoPi * currentValue;
            var gaugeMarkRotation = this.gaugeCurrentValueMark.Rotation;
            gaugeMarkRotation.z = this.gaugeCurrentValueGauge.AngularPositionInRadians + this.gaugeCurrentValueGauge.AngularThicknessInRadians;
            gaugeMarkRotation.z = gaugeMarkRotation.z * Mathf.Rad2Deg;
            gaugeMarkRotation.z = gaugeMarkRotation.z * -1f;
            this.gaugeCurrentValueMark.Rotation = gaugeMarkRotation;
            // The end mark shows only for partial fills; it is hidden at zero and at a full
            // circle.
            this.gaugeCurrentValueMark.UITransform.VisibleSelf = currentValue > float.Epsilon && currentValue < 1f;

            this.lastGaugeCurrentValue = currentValue;

            // The next arc is anchored to the end of the current arc and sized relative to it, so
            // it is redrawn with its stored value.
            this.RefreshNextValueGauge(this.lastGaugeNextValue);
        }

        private void RefreshCurrentValueInnerGauge(float currentValue)
        {
            currentValue = Mathf.Clamp01(currentValue);

            this.innerGauge.MainValue = currentValue;
        }

        private void RefreshNextValueGauge(float nextValue)
        {
            nextValue = Mathf.Clamp01(nextValue);

            // The thickness is the gap between the next and current values. For example, 0.25 and
            // 0.6 give 0.7π, starting at the current arc's end angle, which is wrapped into 0..2π.
            var gaugeNextValueAngularThicknessInRadians = TwoPi * (nextValue - this.lastGaugeCurrentValue);
            this.gaugeNextValueGauge.AngularThicknessInRadians = gaugeNextValueAngularThicknessInRadians;

            var gaugeNextValueAngularPositionInRadians = (this.gaugeCurrentValueGauge.AngularPositionInRadians + this.gaugeCurrentValueGauge.AngularThicknessInRadians) % TwoPi;
            this.gaugeNextValueGauge.AngularPositionInRadians = gaugeNextValueAngularPositionInRadians;

            this.lastGaugeNextValue = nextValue;
        }
    }
}
