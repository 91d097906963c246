/*
 * Displays one persona strength as a title, an optional quality label, a picture and a tooltip.
 * Both public Bind overloads feed the private Bind: a definition shows no quality, while an
 * available strength shows its quality. Unbind blanks every text and the picture, and hides the
 * quality label and picture.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using Cyrotor.Mercury.Persona;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using UnityEngine;

  public class SelectedStrengthItem : UIComponent
  {
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel qualityLabel;

    [SerializeField]
    private UIAbstractImage picto;

    [SerializeField]
    private UITooltip tooltip;

    public void Unbind()
    {
      this.tooltip.Message = string.Empty;
      this.titleLabel.Text = string.Empty;
      this.qualityLabel.Text = string.Empty;
      this.picto.Texture = UITexture.None;
      this.qualityLabel.UITransform.VisibleSelf = false;
      this.picto.UITransform.VisibleSelf = false;
    }

    public void Bind(ref PersonaStrengthDefinition personaStrengthDefinition)
    {
      this.Bind(personaStrengthDefinition.Name, showQuality: false);
    }

    public void Bind(ref AvailableStrength availableStrength)
    {
      this.Bind(availableStrength.ElementName, showQuality: true, availableStrength.StrengthQuality);
    }

    private void Bind(Cyrotor.StaticString strengthName, bool showQuality, int strengthQuality = 0)
    {
      // Without a UIMapper for the name, the card still shows an error-marked title built from the
      // raw name, an error tooltip and no image.
      UIMapper uiMapper = Utils.DataUtils.GetUIMapper(strengthName);
      if (uiMapper != null)
      {
        string text = TextUtils.Localize(uiMapper.Title);
        this.titleLabel.Text = TextUtils.Localize("%PersonaMenu_StrengthsCardTitle", text);
        this.picto.Texture = uiMapper.GetImage(global::Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);
        this.tooltip.Message = uiMapper.Description;
      }
      else
      {
        this.titleLabel.Text = TextUtils.ErrorText(strengthName.ToString());
        this.picto.Texture = UITexture.None;
        this.tooltip.Message = TextUtils.ErrorText("Missing UIMapper");
      }
      this.qualityLabel.UITransform.VisibleSelf = showQuality;
      if (showQuality)
      {
        // The integer quality is passed as a float into the localized format.
        this.qualityLabel.Text = TextUtils.Localize("%PersonaMenu_StrengthsCardQuality", (float) strengthQuality);
      }
      // The picture is made visible even in the error case, where its texture is UITexture.None.
      this.picto.UITransform.VisibleSelf = true;
    }
  }
}
