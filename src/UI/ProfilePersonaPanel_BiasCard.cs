/*
 * Shows one selectable bias card. Bind fills the title, description, picture and quality from the
 * bias element's UI mapper. Refresh sets the toggle state, interactivity, tooltip and style tags
 * from IndexInPersona and the failure flags. Toggle switches are passed to the panel through
 * OnItemInteraction, with the new state meaning select or deselect.
 */
using Cyrotor;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System;
using UnityEngine;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
  public class ProfilePersonaPanel_BiasCard : UIComponent
  {
    public System.Action<ProfilePersonaPanel_BiasCard, bool> OnItemInteraction;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel qualityLabel;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UIAbstractImage picto;
    [SerializeField]
    private UIToggle biasToggle;
    [SerializeField]
    private UITooltip tooltip;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;

    /// <summary>
    /// Position of the bound bias in AvailableBiases. It is -1 while the card is unbound.
    /// </summary>
    public int BiasIndex { get; private set; } = -1;

    public void Bind(int biasIndex, ref AvailableBias availableBias)
    {
      this.BiasIndex = biasIndex;
      UIMapper uiMapper = Utils.DataUtils.GetUIMapper(availableBias.ElementName);
      if ((UnityEngine.Object) uiMapper != (UnityEngine.Object) null)
      {
        string title = Utils.TextUtils.Localize(uiMapper.Title, false);
        this.titleLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_BiasCardTitle", title, false);
        this.descriptionLabel.Text = uiMapper.Description;
        this.picto.Texture = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
      }
      else
      {
        this.titleLabel.Text = Utils.TextUtils.ErrorText("Missing UIMapper");
        this.descriptionLabel.Text = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper : '{0}'", (object) availableBias.ElementName));
        this.picto.Texture = UITexture.None;
      }
      this.qualityLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_BiasCardQuality", (float) availableBias.BiasQuality, false);
    }

    public void Unbind()
    {
      this.titleLabel.Text = string.Empty;
      this.qualityLabel.Text = string.Empty;
      this.descriptionLabel.Text = string.Empty;
      this.picto.Texture = UITexture.None;
      this.BiasIndex = -1;
    }

    public void Refresh(ref AvailableBias availableBias)
    {
      // The toggle is on exactly when the bias is in the persona, that is, when IndexInPersona is
      // 0 or greater.
      this.biasToggle.State = availableBias.IndexInPersona >= 0;
      // Any failure flag makes the card non-interactive. When the tested bit (4) is set, the card
      // gets the NoMoreSlot style. When other flags are set without that bit, it gets the
      // NotCompatible style instead.
      bool notCompatible = availableBias.FailureFlags != PersonaElementAvailableFailureFlag.None;
      bool noMoreSlot = ((int) availableBias.FailureFlags & 4) != 0;
      bool showAsNotCompatible = notCompatible && !noMoreSlot;
      this.UITransform.InteractiveSelf = !notCompatible;
      this.tooltip.Message = ((IFailureWorker) FailureUtils.GenerateFailures<PersonaElementAvailableFailureFlag>(availableBias.FailureFlags)).Translate(true);
      this.RefreshStyle(noMoreSlot, showAsNotCompatible);
    }

    public string GetTitle() => this.titleLabel.Text;

    protected override void Load()
    {
      this.biasToggle.LoadIfNecessary();
      base.Load();
      this.biasToggle.Switch += new System.Action<IUIToggle, bool>(this.BiasToggle_Switch);
      this.styleTagsListeners.Reload();
    }

    protected override void Unload()
    {
      this.styleTagsListeners.Unload();
      this.biasToggle.Switch -= new System.Action<IUIToggle, bool>(this.BiasToggle_Switch);
      base.Unload();
    }

    private void RefreshStyle(bool noMoreSlot, bool notCompatible)
    {
      this.styleTagsListeners.ClearTags(false, false);
      if (noMoreSlot)
        this.styleTagsListeners.AddTag(ProfilePersonaPanel.NoMoreSlotTag, false, false);
      if (notCompatible)
        this.styleTagsListeners.AddTag(ProfilePersonaPanel.NotCompatibleTag, false, false);
      this.styleTagsListeners.ApplyTags(false);
    }

    /// <summary>
    /// The new toggle state is forwarded as isSelecting. The panel adds the bias when it is true
    /// and removes it when it is false.
    /// </summary>
    private void BiasToggle_Switch(IUIToggle toggle, bool state)
    {
      this.OnItemInteraction((ProfilePersonaPanel_BiasCard) this, state);
    }
  }
}
