/*
 * Shows one map save descriptor as a list entry: name, author, description, artwork, format
 * revision, location, empire count, size and validation failures, plus an expandable section. Bind
 * stores the descriptor and decodes its picture bytes into a texture. Refresh fills the labels and
 * the failure tooltip from that descriptor. Unbind clears the text, resets the descriptor and
 * destroys the decoded texture. Load wires the expand toggle to report to the client, and it
 * creates the string builder that RefreshFailureFlags needs, so it must run before Refresh.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  /// <summary>
  /// TClient must implement this class's own IClient, so the item can pass itself to
  /// OnExpandRequested.
  /// </summary>
  public abstract class MapsList_Item<TClient> : UIComponent where TClient : MapsList_Item<TClient>.IClient
  {
    [NonSerialized]
    public TClient Client;
    public TerrainSaveDescriptor TerrainSaveDescriptor;
    /// <summary>
    /// Copied from the descriptor on each RefreshFailureFlags call.
    /// </summary>
    protected MapValidationFailureFlags failureFlags = MapValidationFailureFlags.None;
    [Header("Core Map Data")]
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel author;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UISquircleImage artwork;
    [Space]
    [Header("Advanced Infos")]
    [SerializeField]
    private UILabel version;
    [SerializeField]
    private UILabel mapLocation;
    [SerializeField]
    private UILabel numberOfEmpires;
    [SerializeField]
    private UILabel size;
    [Space]
    [Header("Warning and Failures Mechanism")]
    [SerializeField]
    private UITransform warningsGroup;
    [SerializeField]
    private UITooltip warningsTooltip;
    [SerializeField]
    private UITransform failuresGroup;
    [SerializeField]
    private UITooltip failuresTooltip;
    [Space]
    [Header("Expand Mechanism")]
    [SerializeField]
    private UIShowable expandShowable;
    [SerializeField]
    private UIToggle expandToggle;
    private StringBuilder failuresStringbuilder;
    [Space]
    [Header("StyleTags Listeners")]
    [SerializeField]
    private StyleAdditionalTagListeners artworkStyleTagsListeners;
    private StaticString hasFailuresTag = new StaticString("hasFailures");
    private Texture2D mapPicture;

    /// <summary>
    /// Decoding runs only when the descriptor carries picture bytes. If LoadImage fails or throws,
    /// mapPicture is null and the artwork texture is left as it was.
    /// </summary>
    public virtual void Bind(TerrainSaveDescriptor worldMapProviderDescriptor)
    {
      this.UITransform.VisibleSelf = true;
      this.TerrainSaveDescriptor = worldMapProviderDescriptor;
      
      if (TerrainSaveDescriptor.Picture != null && TerrainSaveDescriptor.Picture.Length > 0)
      {
        try
        {
          // The 1×1 size is only a starting point, because LoadImage resizes the texture to the
          // decoded image.
          this.mapPicture = new Texture2D(1, 1);
          if (!this.mapPicture.LoadImage(this.TerrainSaveDescriptor.Picture))
            this.mapPicture = null;
        }
        catch (Exception ex)
        {
          this.mapPicture = null;
        }
      }

      // The bool cast uses Unity's object test, so a null or destroyed texture skips the artwork
      // update.
      if ((bool) (UnityEngine.Object) this.mapPicture)
      {
        UITexture texture = new UITexture(Cyrotor.Framework.Guid.NewGuid(), UITextureFlags.None, UITextureColorFormat.sRGB, (Texture) this.mapPicture);
        this.artwork.Texture = texture;
      }

      // Warnings are hidden on every bind.
      this.warningsGroup.VisibleSelf = false;
    }

    public virtual void Unbind()
    {
      this.description.Text = string.Empty;
      this.author.Text = string.Empty;
      this.title.Text = string.Empty;
      this.TerrainSaveDescriptor = new TerrainSaveDescriptor();
      this.UITransform.VisibleSelf = false;
      // The artwork is pointed at an empty texture first, so it no longer references the one
      // destroyed below.
      this.artwork.Texture = new UITexture();
      // Frees the texture that Bind created, so reusing a pooled item does not keep old pictures
      // alive.
      if ((UnityEngine.Object) this.mapPicture != (UnityEngine.Object) null)
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.mapPicture);
      this.mapPicture = (Texture2D) null;
    }

    public virtual void Refresh()
    {
      this.RefreshBasicsInfos();
      this.RefreshAdvancedInfos();
      this.RefreshFailureFlags();
    }

    /// <summary>
    /// instant is passed to the showable so its transition can be skipped. The list uses true when
    /// resetting items and false for user expansion.
    /// </summary>
    public void SetExpand(bool isExpanded, bool instant)
    {
      this.expandToggle.State = isExpanded;
      this.expandShowable.UpdateVisibility(isExpanded, instant);
    }

    /// <summary>
    /// The toggle and tooltips are loaded before base.Load. The tooltips are then bound to their
    /// simple and failure templates.
    /// </summary>
    protected override void Load()
    {
      this.expandToggle.LoadIfNecessary();

      this.warningsTooltip.LoadIfNecessary();
      this.failuresTooltip.LoadIfNecessary();
      base.Load();

      this.warningsTooltip.Bind((object) TooltipUtils.Simple, (object) null);
      this.failuresTooltip.Bind((object)TooltipUtils.Failure, (object)null);
      
      this.failuresStringbuilder = new StringBuilder();
      this.expandToggle.Switch += new Action<IUIToggle, bool>(this.ExpandToggle_Switch);

      this.artworkStyleTagsListeners.Reload();
    }

    /// <summary>
    /// Undoes Load in reverse order, removing the toggle handler before base.Unload.
    /// </summary>
    protected override void Unload()
    {
      this.artworkStyleTagsListeners.Unload();

      this.expandToggle.Switch -= new Action<IUIToggle, bool>(this.ExpandToggle_Switch);
      this.failuresTooltip.Unbind(true);
      this.warningsTooltip.Unbind(true);

      base.Unload();
    }

    private void RefreshBasicsInfos()
    {
      this.title.Text = this.TerrainSaveDescriptor.Name;
      this.author.Text = this.TerrainSaveDescriptor.Author;
      this.description.Text = this.TerrainSaveDescriptor.Description;
      // The picto shows only for maps located in the mods folder.
      this.picto.UITransform.VisibleSelf = this.TerrainSaveDescriptor.Location == MapLocation.ModsFolder;
    }

    private void RefreshAdvancedInfos()
    {
      this.version.Text = this.TerrainSaveDescriptor.MapFormatRevision.ToString();
      // Builds a localization key from the location name. For example, ModsFolder gives
      // "%MapItem_AdvancedInfo_Location_ModsFolder".
      this.mapLocation.Text = "%MapItem_AdvancedInfo_Location_" + this.TerrainSaveDescriptor.Location.ToString();
      this.numberOfEmpires.Text = this.TerrainSaveDescriptor.EmpiresCount.ToString();
      // Width and height are passed as parameters. The fallback for width 80 and height 50 reads
      // "80 × 50".
      this.size.Text = Utils.TextUtils.StartLocalize("%MapItem_AdvancedInfo_Size_Value").AddParam(this.TerrainSaveDescriptor.Width.ToString(), true).AddParam(this.TerrainSaveDescriptor.Height.ToString(), true).Translate(string.Format("{0} × {1}", (object) this.TerrainSaveDescriptor.Width, (object) this.TerrainSaveDescriptor.Height));
    }

    private void RefreshFailureFlags()
    {
      this.failureFlags = (MapValidationFailureFlags)this.TerrainSaveDescriptor.FailureFlags;

      // Any failure flag counts as a failure, and so does an empire count outside 2 to 10. For
      // example, a map with 1 or 11 empires fails even when no flags are set.
      bool hasFailures = failureFlags != MapValidationFailureFlags.None || TerrainSaveDescriptor.EmpiresCount < 2 || TerrainSaveDescriptor.EmpiresCount > 10;

      this.failuresStringbuilder.Clear();
      // The tooltip always starts with the general description, whether or not there are failures.
      this.failuresStringbuilder.Append(Utils.TextUtils.StartLocalize("%MapItem_FailuresTooltipDescription").Translate("Can't be activated, map miss some elements"));

      // Tags are cleared on each refresh, so the hasFailures tag stays only while failures exist.
      artworkStyleTagsListeners.ClearTags(true, false);
      if (hasFailures)
      {
        failuresStringbuilder.AppendInNewLine(FailureUtils.GenerateFailures(failureFlags).Translate(true), "\n");
        artworkStyleTagsListeners.AddTag(hasFailuresTag, true, false);
      }

      this.failuresTooltip.Message = this.failuresStringbuilder.ToString();
      this.failuresGroup.VisibleSelf = hasFailures;
    }

    /// <summary>
    /// Forwards the toggle's new state to the client, if one is set.
    /// </summary>
    private void ExpandToggle_Switch(IUIToggle source, bool state)
    {
      this.Client?.OnExpandRequested(this, state);
    }

    public interface IClient
    {
      void OnExpandRequested(MapsList_Item<TClient> item, bool expand);
    }
  }
}
