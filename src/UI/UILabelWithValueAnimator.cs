/*
 * Shows a numeric value in a label and animates changes toward each new target along a curve. The
 * animator reads and writes currentValue through the callbacks registered in Load, and each write
 * reformats the label. SpecificUpdate must be called each frame to advance the animation. Optional
 * burst effects mark increases and decreases.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class UILabelWithValueAnimator : UIComponent
  {
    public FixedPoint CurrentTarget => (FixedPoint)currentTarget;
    public FixedPoint CurrentValue => (FixedPoint)currentValue;

    [Header("Animation")]
    [SerializeField]
    private float animatorDuration = 1f;
    [SerializeField]
    private AnimationCurve animatorCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [SerializeField]
    private UILabel label;

    [Header("Value Formatting")]
    [SerializeField]
    private bool formatHighAmount;
    [SerializeField]
    private bool signed;
    [SerializeField]
    private Rounding rounding;

    [SerializeField]
    private UIFxRenderer valueIncreaseBurstFx;
    [SerializeField]
    private UIFxRenderer valueDecreaseBurstFx;

    /// <summary>
    /// float.MaxValue together with isValid false marks that no value has been shown yet.
    /// </summary>
    private float currentValue = float.MaxValue;
    private float currentTarget = float.MaxValue;
    private bool isValid;

    private FuzzyFloatAnimator valueAnimator = new FuzzyFloatAnimator();

    public void RefreshValue(FixedPoint newValue, bool withFx = true, bool instant = false)
    {
      float nextChange = (float) newValue;

      // Skips when the new value approximately equals the target, not the displayed value.
      if (isValid && Mathf.Approximately(nextChange, currentTarget))
        return;

      currentTarget = nextChange;

      // The first value after Load or Clear, or an instant change, jumps straight to the target.
      if (!isValid || instant)
      {
        valueAnimator.AnimateTo(nextChange, true);
      }
      else
      {
        if (withFx)
        {
          // The new value is compared with the displayed value, not with the old target. Shown 40
          // while animating to 100, a new value of 60 plays the increase effect.
          if (newValue > currentValue)
            valueIncreaseBurstFx?.StartUIFx();
          else
            valueDecreaseBurstFx?.StartUIFx();
        }

        // A running animation is redirected rather than restarted, so a stream of updates does not
        // restart the full duration.
        if (valueAnimator.InProgress)
          valueAnimator.ChangeAnimationTarget(nextChange);
        else
          valueAnimator.AnimateTo(nextChange, animatorDuration);
      }

      isValid = true;
    }

    public void SpecificUpdate()
    {
      valueAnimator.SpecificUpdate();
    }

    public void Clear()
    {
      // Snaps to the last target before the sentinels are restored.
      valueAnimator.AnimateTo((float) currentTarget, true);
      currentValue = float.MaxValue;
      currentTarget = float.MaxValue;
      isValid = false;
    }

    protected override void Load()
    {
      base.Load();

      valueAnimator.Load(ValueAnimator_Get, ValueAnimator_Set);
      valueAnimator.Curve = animatorCurve;
    }

    protected override void Unload()
    {
      valueAnimator.Unload();
      base.Unload();
    }

    private float ValueAnimator_Get()
    {
      return currentValue;
    }

    private void ValueAnimator_Set(float value)
    {
      currentValue = value;
      label.Text = FormatUtils.FormatAmount(value, formatHighAmount, rounding, signed);
    }
  }
}
