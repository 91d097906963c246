/*
 * Base for banner items that counts down a display time while shown, hides the item when time runs
 * out, and reports it releasable once hidden; subclasses call OnBind and OnUnbind from Bind and
 * Unbind.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public abstract class ToastBannerItem : UIShowable, IToastBannerItem
  {
    private float remainingDisplayTimeInSeconds;
    private float preferredHeight;

    public abstract void Unbind();

    float IToastBannerItem.PreferredHeight => this.preferredHeight;

    bool IToastBannerItem.IsReleasable => (double) this.remainingDisplayTimeInSeconds <= 0.0 && this.Visibility == UIAbstractShowable.VisibilityState.ShownOut;

    void IToastBannerItem.Tick()
    {
      // The countdown only runs while the item is globally visible and fully shown in, so time
      // spent animating in or hidden does not count.
      if (!this.UITransform.VisibleGlobally || this.Visibility != UIAbstractShowable.VisibilityState.ShownIn || (double) (this.remainingDisplayTimeInSeconds -= Time.deltaTime) >= 0.0)
        return;
      this.Hide();
    }

    protected override void Load()
    {
      base.Load();
      // Uses the maximum of the show animator's height item when there is one, else the current
      // height.
      float? nullable = this.ShowAnimator?.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, (IUIAnimationTarget) this.UITransform)?.Max;
      this.preferredHeight = nullable ?? this.UITransform.Height;
    }

    protected void OnBind(float displayTime)
    {
      this.remainingDisplayTimeInSeconds = displayTime;
      this.Show();
    }

    protected void OnUnbind()
    {
      this.Hide(true);
      this.remainingDisplayTimeInSeconds = -1f;
    }
  }
}
