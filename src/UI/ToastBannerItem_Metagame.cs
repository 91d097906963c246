/*
 * Binds a metagame notification to a banner item. The title and description come from UI mappers,
 * and trophies get a formatted localized title. The picto and its background are hidden when their
 * texture is undefined, and the item is displayed for a fixed five seconds.
 */
using Cyrotor;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class ToastBannerItem_Metagame : ToastBannerItem
  {
    [SerializeField]
    private CustomBackgroundWidget pictoBackground;
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    /// <summary>
    /// -1 while unbound; ToastBanner compares it with NotificationId to avoid binding the same
    /// notification twice.
    /// </summary>
    private int notificationMetagameId = -1;

    public int MetagameNotificationId => this.notificationMetagameId;

    public void Bind(ref NotificationMetagame notificationMetagame)
    {
      this.notificationMetagameId = notificationMetagame.NotificationId;
      NotificationMetagameTypes metagameType = notificationMetagame.NotificationMetagameType;
      StaticString elementReference = notificationMetagame.ElementReference;
      string title;
      string description;
      this.Localize(metagameType, elementReference, out title, out description);
      this.titleLabel.Text = title;
      this.descriptionLabel.Text = description;
      UITexture pictoBackground;
      UITexture texture;
      this.FindPicto(metagameType, elementReference, out pictoBackground, out texture);
      this.pictoBackground.Shape = pictoBackground;
      this.pictoBackground.UITransform.VisibleSelf = pictoBackground.IsDefined;
      this.picto.Texture = texture;
      this.picto.UITransform.VisibleSelf = texture.IsDefined;
      this.OnBind(5f);
    }

    public override void Unbind()
    {
      this.OnUnbind();
      this.notificationMetagameId = -1;
    }

    private void Localize(
      NotificationMetagameTypes type,
      StaticString elementName,
      out string title,
      out string description)
    {
      UIMapper enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) type);
      if ((UnityEngine.Object) enumUiMapper == (UnityEngine.Object) null)
      {
        // Without a mapper for the type, both texts become error text built from the type and
        // element.
        title = TextUtils.ErrorText(string.Format("{0} ({1})", (object) type, (object) elementName));
        description = TextUtils.ErrorText(string.Format("Missing UIMapper '{0}'", (object) type));
      }
      else
      {
        UIMapper uiMapper = DataUtils.GetUIMapper(elementName);
        // Trophy entries take their texts from the element's own mapper; every other type uses the
        // type mapper's texts.
        if (type == NotificationMetagameTypes.Trophy)
        {
          string trophyTitle;
          string trophyDescription;
          if ((UnityEngine.Object) uiMapper != (UnityEngine.Object) null)
          {
            trophyTitle = uiMapper.Title.Localize();
            trophyDescription = uiMapper.Description.Localize();
          }
          else
          {
            trophyTitle = TextUtils.ErrorText(elementName.ToString());
            trophyDescription = TextUtils.ErrorText("Missing UIMapper");
          }
          // Builds the title from a localization key with the trophy title as its parameter; the
          // literal passed to Translate repeats the same phrase in English.
          title = "%ToastBannerTrophyUnlockedFormat".StartLocalize().AddParam(trophyTitle).Translate("Trophy Unlocked: " + trophyTitle);
          description = trophyDescription;
        }
        else
        {
          title = enumUiMapper.Title;
          description = enumUiMapper.Description;
        }
      }
    }

    private void FindPicto(
      NotificationMetagameTypes type,
      StaticString elementName,
      out UITexture pictoBackground,
      out UITexture picto)
    {
      // The background comes from the type's mapper and falls back to UITexture.None when no
      // mapper exists; the picto is looked up from the element name.
      pictoBackground = DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) type)?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
      picto = elementName.GetImage(Helpers.DataUtils.ImageSize.Picto);
    }
  }
}
