/*
 * List entry for one tutorial video. Bind copies the title, description, thumbnail and video path
 * from a TutorialVideoUIMapper and builds one label per tag. Clicking the button hands the stored
 * path to ControllableVideoWindow.Play.
 */
namespace Cyrotor.Mercury.UI
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using Cyrotor.Mercury.UI.Helpers;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using UnityEngine;

  public class TutorialVideoItem : UIComponent
  {
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UIImage videoThumbnail;
    [SerializeField]
    private UITransform videoTagsTable;
    [SerializeField]
    private Transform videoTagSample;
    private string videoPath;

    public void Bind(TutorialVideoUIMapper tutorialVideoUIMapper)
    {
      this.title.Text = tutorialVideoUIMapper.Title;
      this.description.Text = tutorialVideoUIMapper.Description;
      this.videoThumbnail.Texture = tutorialVideoUIMapper.GetImage(global::Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.TutorialVideoThumbnail);
      this.videoPath = tutorialVideoUIMapper.VideoPath;
      // Reserves one child from videoTagSample per tag (none when Tags is null); RefreshVideoTag
      // then puts each tag into its child's UILabel.
      this.videoTagsTable.ReserveChildren(tutorialVideoUIMapper.Tags != null ? tutorialVideoUIMapper.Tags.Length : 0, this.videoTagSample, "VideoTag");
      this.videoTagsTable.RefreshChildren<string>((IList<string>) tutorialVideoUIMapper.Tags, new UITransform.RefreshChildDelegate<UITransform, string>(this.RefreshVideoTag));
    }

    public void Unbind()
    {
      // Clears only the thumbnail and path; the title, description and tag labels keep their text.
      this.videoThumbnail.Texture = UITexture.None;
      this.videoPath = string.Empty;
    }

    protected override void Load()
    {
      ((UIBehaviour) this.button).LoadIfNecessary();
      base.Load();
      this.button.LeftClick += new System.Action<IUIButton>(this.Button_LeftClick);
    }

    protected override void Unload()
    {
      this.button.LeftClick -= new System.Action<IUIButton>(this.Button_LeftClick);
      base.Unload();
    }

    private void RefreshVideoTag(UITransform transform, string tag, int index) => transform.GetComponent<UILabel>().Text = tag;

    private void Button_LeftClick(IUIButton button) => ControllableVideoWindow.Play(this.videoPath);
  }
}
