/*
 * Shows a collectible's title and artwork, looked up by the collectible's name through its UI
 * mapper. Unbind clears both. Beginning to show plays the card-extending sound.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  [ExecuteInEditMode]
  public class CuriosityPin_ArtworkAndTitleShowable : UIPanel
  {
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UIAbstractImage artwork;
    [SerializeField]
    private AudioEventHandleReference cardExtendingAudioEvent;

    public void Bind(CollectibleDefinition collectibleDefinition)
    {
      UIMapper uiMapper = DataUtils.GetUIMapper(collectibleDefinition.Name);
      // With no mapper, Bind returns early and the previous title and artwork stay in place.
      if (!((Object) uiMapper != (Object) null))
        return;
      this.title.Text = uiMapper.Title;
      this.artwork.Texture = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Medium);
    }

    public void Unbind()
    {
      this.title.Text = string.Empty;
      this.artwork.Texture = UITexture.None;
    }

    protected override void SpecificUpdate()
    {
      base.SpecificUpdate();
      if (!this.artwork.VisibleGlobally)
        return;
      // While the artwork is visible, every update sets its height to its width to keep it square.
      this.artwork.UITransform.Height = this.artwork.UITransform.Width;
    }

    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      UIServiceAccessManager.AudioService.Post2DEvent(this.cardExtendingAudioEvent.Value);
    }
  }
}
