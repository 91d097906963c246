/*
 * Binds a toast notification wrapper to a banner item, showing its title, description and picto
 * for the wrapper's own display time.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ToastBannerItem_Toast : ToastBannerItem
  {
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UITransform stadiaGroup;
    /// <summary>
    /// -1 while unbound; ToastBanner matches it against wrapper ids.
    /// </summary>
    private int notificationWrapperId = -1;

    public int NotificationWrapperId => this.notificationWrapperId;

    public void Bind(NotificationDataWrapper_Toast toast)
    {
      this.notificationWrapperId = toast.Id;
      this.titleLabel.Text = toast.GetTitle(NotificationContext.Toast);
      this.descriptionLabel.Text = toast.GetDescription(NotificationContext.Toast);
      UITexture picto = toast.GetPicto(NotificationContext.Toast);
      this.picto.Texture = picto;
      // The picto's parent is hidden when no picto is defined; in that case the platform group is
      // shown only on one digital platform.
      this.picto.UITransform.Parent.VisibleSelf = picto.IsDefined;
      this.stadiaGroup.VisibleSelf = !picto.IsDefined && Cyrotor.Framework.Application.DigitalPlatform == DigitalPlatform.Stadia;
      this.OnBind(toast.DisplayTimeInSeconds);
    }

    public override void Unbind()
    {
      this.OnUnbind();
      this.notificationWrapperId = -1;
    }
  }
}
