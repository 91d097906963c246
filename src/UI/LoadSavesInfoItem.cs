/*
 * Shows one saved game as a list row, backed by a GameSave wrapper that Bind fills from a
 * StorageContainerInfo and Unbind releases. Bind writes the basic fields and an expandable
 * advanced section, where mods are laid out as tags that spill into one merged tag when the row
 * runs out of width. Every user action is forwarded to Client, whose handling decides when
 * SetExpanded runs; expansion animation ticks are reported back to it. Rows compare newest first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Wrappers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using Utils = Cyrotor.Mercury.UI.Helpers.UIUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class LoadSavesInfoItem : UIComponent
    , IComparable<LoadSavesInfoItem>
  {
    /// <summary>
    /// Receives this row's requests; the row itself only calls these methods and takes no further
    /// action on them.
    /// </summary>
    public interface IClient
    {
      void OnExpandRequested(LoadSavesInfoItem item, bool state);

      void OnExpandAnimationTick(LoadSavesInfoItem item);

      void OnDeleteRequested(LoadSavesInfoItem item);

      void OnLoadRequested(LoadSavesInfoItem item);

      void OnSaveOverRequested(LoadSavesInfoItem item);

    }

    /// <summary>
    /// Set by the owner; while it is null, every request and tick notification is dropped.
    /// </summary>
    [NonSerialized]
    public IClient Client;

    /// <summary>
    /// Pool of mod tag labels read back from modTagsGroup by ReserveModTags; tags not used by the
    /// current save are hidden.
    /// </summary>
    private List<UILabel> allModTags = new List<UILabel>();
    private GameSave gameSaveWrapper = new GameSave();

    public GameSave GameSave => this.gameSaveWrapper;
    
    [Header("Basics")]
    [SerializeField]
    private UILabel modeLabel;

    [SerializeField]
    private UILabel saveTitleLabel;

    [SerializeField]
    private UILabel dateTimeLabel;

    [SerializeField]
    private UITransform cloudSaveIcon;

    [SerializeField]
    private UILabel soloMultiLabel;

    [SerializeField]
    private UITransform soloIcon;

    [SerializeField]
    private UITransform multiIcon;

    [Header("Advanced")]
    [SerializeField]
    private UIShowable advancedShowable;

    [SerializeField]
    private UILabel cultureLabel;

    [SerializeField]
    private UILabel turnLabel;

    [SerializeField]
    private UITransform modsGroup;

    [SerializeField]
    private UITable1D modTagsGroup;

    [SerializeField]
    private UILabel modTagSample;

    [SerializeField]
    private UIButton deleteButton;

    [SerializeField]
    private UIButton loadButton;

    [SerializeField]
    private UIToggle expandToggle;
    
    /// <summary>
    /// Set at Bind: in save mode the load button is hidden, and a double-click requests an
    /// overwrite instead of a load.
    /// </summary>
    private bool isSaveMode;


    public void Bind(ref StorageContainerInfo storageContainerInfo, bool isSaveMode)
    {
      // The wrapper is bound first because BindBasics and BindAdvanced read every value from it.
      this.gameSaveWrapper.Bind(storageContainerInfo);

      this.isSaveMode = isSaveMode;

      this.BindBasics();
      this.BindAdvanced();
      
      this.UITransform.VisibleSelf = true;
    }

    public void Unbind()
    {
      this.UITransform.VisibleSelf = false;
      this.UnbindMods();

      this.gameSaveWrapper.Unbind();
    }

    public void SetExpanded(bool isExpanded, bool instant)
    {
      this.advancedShowable.UpdateVisibility(isExpanded, instant);
      this.expandToggle.State = isExpanded;

      if (isExpanded)
      {
        // An instant change, or a section without a show animator, produces no Tick events, so the
        // client is told once here; animated expansion is reported through ExpandShowAnimator_Tick
        // instead. Collapsing sends no notification.
        if (instant || this.advancedShowable.ShowAnimator == null)
        {
          this.Client?.OnExpandAnimationTick(this);
        }
      }
    }

    int IComparable<LoadSavesInfoItem>.CompareTo(LoadSavesInfoItem other)
    {
      // Multiplying by -1 reverses the order so the newest save comes first: if this row was
      // modified later than other, the date comparison is positive and the result is negative.
      return this.gameSaveWrapper.LastModificationDate.CompareTo(other.gameSaveWrapper.LastModificationDate) * -1;
    }

    protected override void Load()
    {
      // The child controls are loaded before this component and before handlers are attached to
      // their events and to the show animator.
      this.expandToggle.LoadIfNecessary();
      this.deleteButton.LoadIfNecessary();
      this.loadButton.LoadIfNecessary();
      this.advancedShowable.LoadIfNecessary();

      base.Load();

      this.expandToggle.Switch += this.ExpandToggle_Switch;
      this.deleteButton.LeftClick += this.DeleteButton_LeftClick;
      this.loadButton.LeftClick += this.LoadButton_LeftClick;

      UIAnimatorComponent showAnimator = this.advancedShowable.ShowAnimator;
      if (showAnimator != null)
      {
        showAnimator.Tick += this.ExpandShowAnimator_Tick;
      }

      // Double-click loading is hooked only below the Controller accessibility level; Unload
      // repeats the same test, so it removes exactly what Load added.
      if (Cyrotor.Framework.Application.Version.Accessibility < AccessibilityRequirements.Controller)
      {
        this.expandToggle.DoubleLeftClick += this.ExpandToggle_DoubleLeftClick;
      }
    }

    protected override void Unload()
    {
      if (Cyrotor.Framework.Application.Version.Accessibility < AccessibilityRequirements.Controller)
      {
        this.expandToggle.DoubleLeftClick -= this.ExpandToggle_DoubleLeftClick;
      }
      UIAnimatorComponent showAnimator = this.advancedShowable.ShowAnimator;
      if (showAnimator != null)
      {
        showAnimator.Tick -= this.ExpandShowAnimator_Tick;
      }

      this.expandToggle.Switch -= this.ExpandToggle_Switch;
      this.deleteButton.LeftClick -= this.DeleteButton_LeftClick;
      this.loadButton.LeftClick -= this.LoadButton_LeftClick;

      base.Unload();
    }

    private void BindBasics()
    {
      // Any exception while filling the basics is logged instead of raised, and the labels after
      // the failing step keep what they showed before.
      try
      {
        this.modeLabel.Text = this.gameSaveWrapper.IsAutoSave ? "%GameSavesAutoModeLabelTitle" : "%GameSavesManualModeLabelTitle";
        this.saveTitleLabel.Text = TextUtils.Localize("%GameSavesManualSaveTitleFormat", this.gameSaveWrapper.SaveTitle);

        IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();
        // The stored date is UTC; the distribution service converts it to the client's time before
        // it becomes text.
        this.dateTimeLabel.Text = digitalDistributionService.ConvertUTCToClientDateTime(this.gameSaveWrapper.LastModificationDate).ToString();

        this.cloudSaveIcon.VisibleSelf = false;

        this.soloIcon.VisibleSelf = this.gameSaveWrapper.IsSoloSave;
        this.multiIcon.VisibleSelf = !this.gameSaveWrapper.IsSoloSave;
        this.soloMultiLabel.Text = this.gameSaveWrapper.IsSoloSave ? "%GameSavesTypeLabelSoloTitle" : "%GameSavesTypeLabelMultiTitle";
      }
      catch (Exception e)
      {
        Diagnostics.LogException(e);
      }
    }

    private void BindAdvanced()
    {
      this.cultureLabel.Text = TextUtils.Localize("%GameSavesFactionLabelTitleFormat", this.gameSaveWrapper.FactionName);
      this.turnLabel.Text = TextUtils.Localize("%GameSavesTurnLabelTitleFormat", this.gameSaveWrapper.Turn.ToString());

      this.loadButton.UITransform.VisibleSelf = !this.isSaveMode;
      
      this.BindModTags();
    }

    private void BindModTags()
    {
      PerformanceList<GameSave.LoadedModInfo> allModInfos = this.gameSaveWrapper.LoadedModsInfos;
      int modCount = allModInfos.Count;

      int firstIndex = -1;
      // When the first loaded mod is ModdingMenu.ProjectMercuryModule, it is not shown and
      // counting starts at 1; for five entries with that one first, four tags are needed.
      firstIndex = modCount > 0 && allModInfos[0].Name == ModdingMenu.ProjectMercuryModule ? 1 : 0;

      int remainingModCount = modCount - firstIndex;
      
      bool anyMods = remainingModCount > 0;
      this.modsGroup.VisibleSelf = anyMods;
      if (!anyMods)
        return;

      // Reserves one tag per shown mod. With that many, the merged tag always has a free slot,
      // because the mod that stops the individual pass leaves its own tag unused.
      ReserveModTags(remainingModCount);

      int usedTagCount = 0;
      int modIndex = firstIndex;
      this.BindModTags_Individual(ref allModInfos, ref modIndex, ref usedTagCount);
      if (modIndex < modCount)
      {
        this.BindModTags_Merged(ref allModInfos, modIndex, usedTagCount);
        ++usedTagCount;
      }
      HideModTags(usedTagCount);
    }

    private void UnbindMods()
    {
      this.HideModTags();
    }

    private void ReserveModTags(int requiredCount)
    {
      if (this.allModTags.Count < requiredCount)
      {
        this.modTagsGroup.UITransform.ReserveChildren(requiredCount, modTagSample.transform);
        this.allModTags.Clear();
        this.modTagsGroup.GetComponentsInChildren(this.allModTags);
      }
    }

    private void BindModTags_Individual(ref PerformanceList<GameSave.LoadedModInfo> allModInfos, ref int modIndex, ref int itemIndex)
    {
      float remainingWidth = this.modTagsGroup.UITransform.Width - 2f * this.modTagsGroup.Margin;

      // Measuring "+99" on the sample keeps room for a merged tag with a count of up to two
      // digits; this overwrites the sample's own text.
      this.modTagSample.Text = "+99";
      float requiredWidth = this.modTagSample.TextWidthWithMargins;

      int modCount = allModInfos.Count;
      while (modIndex < modCount)
      {
        ref readonly var modInfo = ref allModInfos.Data[modIndex];
        UILabel tag = this.allModTags[itemIndex];
        tag.Text = modInfo.Name.ToString();

        remainingWidth -= modTagsGroup.Spacing + tag.TextWidthWithMargins;
        // A tag is kept only if the room left after it still fits the merged tag. With 280 usable,
        // a merged tag 40 wide, spacing 5 and tags 100 wide, the room left is 175, then 70, then
        // -35. So two tags show, and the third mod begins the merged tag, which reuses the third
        // tag that was given text but never shown.
        if (remainingWidth < requiredWidth)
          break;

        tag.GetTooltip().Message = modInfo.Version;
        tag.UITransform.VisibleSelf = true;
        ++itemIndex;
        ++modIndex;
      }
    }

    private void BindModTags_Merged(ref PerformanceList<GameSave.LoadedModInfo> allModInfos, int modIndex, int itemIndex)
    {
      int modCount = allModInfos.Count;
      UILabel tag = this.allModTags[itemIndex];
      int remainingModCount = modCount - modIndex;
      tag.Text = FormatUtils.FormatAmount(remainingModCount, true);

      // GameUtils.StringBuilder is shared, so it is cleared before the tooltip is built.
      GameUtils.StringBuilder.Clear();

      for (; modIndex < modCount; ++modIndex)
      {
        ref readonly var modInfo = ref allModInfos.Data[modIndex];
        // Each remaining mod becomes one tooltip line: its name between the variable formatting
        // tags, then its version in parentheses.
        GameUtils.StringBuilder.AppendInNewLine(Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingBeginTag, "\n");
        GameUtils.StringBuilder.Append(modInfo.Name.ToString());
        GameUtils.StringBuilder.Append(Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingEndTag);
        GameUtils.StringBuilder.Append(" (");
        GameUtils.StringBuilder.Append(modInfo.Version);
        GameUtils.StringBuilder.Append(")");
      }

      tag.GetTooltip().Message = GameUtils.StringBuilder.ToString();
      tag.UITransform.VisibleSelf = true;
    }

    private void HideModTags(int startingIndex = 0)
    {
      int modTagCount = this.allModTags.Count;
      for (int i = startingIndex; i < modTagCount; ++i)
      {
        this.allModTags[i].UITransform.VisibleSelf = false;
      }
    }

    private void ExpandShowAnimator_Tick(UIAnimatorComponent source, float ratio)
    {
      // Reversed playback is not reported; only forward ticks reach the client.
      if (!source.IsReversed)
      {
        this.Client?.OnExpandAnimationTick(this);
      }
    }

    private void ExpandToggle_Switch(IUIToggle toggle, bool state)
    {
      // Only forwards the request; the advanced section opens or closes when SetExpanded is
      // called.
      this.Client?.OnExpandRequested(this, state);
    }

    private void ExpandToggle_DoubleLeftClick(IUIToggle source, bool state)
    {
      if (this.isSaveMode)
      {
        this.Client?.OnSaveOverRequested(this);
      }
      else
      {
        this.Client?.OnLoadRequested(this);
      }
    }

    private void LoadButton_LeftClick(IUIButton source)
    {
      this.Client?.OnLoadRequested(this);
    }

    private void DeleteButton_LeftClick(IUIButton source)
    {
      this.Client?.OnDeleteRequested(this);
    }
  }
}
