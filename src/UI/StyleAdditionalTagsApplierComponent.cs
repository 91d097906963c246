/*
 * On load, reloads its listener struct and pushes its serialized tag strings to the listeners; on
 * unload, releases the style targets.
 */
namespace Cyrotor.Mercury.UI
{
  using Cyrotor.UI;
  using UnityEngine;

  public class StyleAdditionalTagsApplierComponent : UIComponent
  {
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;
    [SerializeField]
    private string[] styleTags;

    protected override void Load()
    {
      base.Load();
      this.styleTagsListeners.Reload();
      this.ApplyTags();
    }

    protected override void Unload()
    {
      this.styleTagsListeners.Unload();
      base.Unload();
    }

    private void ApplyTags()
    {
      // The tag set is rebuilt without applying, skipping null or empty strings, and then applied
      // once, instantly.
      this.styleTagsListeners.ClearTags(false, false);
      int length = this.styleTags != null ? this.styleTags.Length : 0;
      for (int index = 0; index < length; ++index)
      {
        if (!string.IsNullOrEmpty(this.styleTags[index]))
          this.styleTagsListeners.AddTag(new StaticString(this.styleTags[index]), false, false);
      }
      this.styleTagsListeners.ApplyTags(true);
    }
  }
}
