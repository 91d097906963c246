/*
 * Shows one technology as an item on a research screen, with its title, tooltip, progress gauge,
 * queue position, lock icon, filter border and a row of pooled unlock items. Load wires the unlock
 * pool, the visibility event and the toggle before any binding. Bind builds a private Cache from a
 * TechnologyInfo and then draws everything from it. Refresh rewrites the cache first, because the
 * tooltip, style tags and emblematic FX all read it. Unbind stops the FX, releases the unlock
 * items to the pool and clears the cache. A toggle click informs the tutorial controller and then
 * raises Switch.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Styles.Scene;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
  /// <summary>
  /// Mirrors the bound technology's state in the private cache, so style tags and FX can be
  /// recomputed without a TechnologyInfo.
  /// </summary>
  public class TechnologyItem : UIComponent {
    public static readonly TechnologyUnlocksComparer UnlockItemComparer = new TechnologyUnlocksComparer();
    public static readonly StaticString[] TechnologyStateTags = null;
    public static readonly StaticString TechnologyInQueueTag = new StaticString("Queued");
    public static readonly StaticString TechnologyOnGoingTag = new StaticString("OnGoing");
    public static readonly StaticString[] FilterStateTags = null;

    /// <summary>
    /// Sizes each tag array by its enum's name count and indexes it by the enum's integer value, so
    /// every value must be below that count. Available and None map to StaticString.Empty.
    /// </summary>
    static TechnologyItem() {
      TechnologyStateTags = new StaticString[Enum.GetNames(typeof(TechnologyStates)).Length];
      TechnologyStateTags[(int)TechnologyStates.Available] = StaticString.Empty;
      TechnologyStateTags[(int)TechnologyStates.LockedByEra] = new StaticString("LockedByEra");
      TechnologyStateTags[(int)TechnologyStates.LockedByTechnology] = new StaticString("LockedByTechnology");
      TechnologyStateTags[(int)TechnologyStates.Completed] = new StaticString("Completed");
      FilterStateTags = new StaticString[Enum.GetNames(typeof(FilterState)).Length];
      FilterStateTags[(int)FilterState.None] = StaticString.Empty;
      FilterStateTags[(int)FilterState.In] = new StaticString("TechnologyFilterStateIn");
      FilterStateTags[(int)FilterState.Out] = new StaticString("TechnologyFilterStateOut");
    }

    /// <summary>
    /// Raised from Toggle_Switch with this item and the toggle's new value.
    /// </summary>
    public event Action<TechnologyItem, bool> Switch;
    public StaticString TechnologyDefinitionName {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return cache.DefinitionName;
      }
    }

    public TechnologyStates TechnologyState {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return cache.State;
      }
    }

    public int IndexInQueue {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return cache.IndexInQueue;
      }
    }

    public bool IsInQueue {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return cache.IsInQueue;
      }
    }

    public bool IsBound { get; private set; }
    public UIDragArea DragArea {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return dragArea;
      }
    }

    public string Title {
      [DebuggerHidden]
      [DebuggerStepThrough]
      get {
        return tooltipTarget.Title;
      }
    }

    public int NumberOfUnlockItems { [DebuggerHidden, DebuggerStepThrough] get => currentUnlockItems.Count; }
    /// <summary>
    /// Returns items in the comparer order set by BindUnlocks; an out-of-range index throws from
    /// the List indexer.
    /// </summary>
    public TechnologyUnlockItem GetUnlockItemAt(int index) {
      return currentUnlockItems[index];
    }

    /// <summary>
    /// Requests the artwork texture assets, then asks each current unlock item to load its own
    /// textures; a null artwork array counts as empty.
    /// </summary>
    public void LoadTextures() {
      int artworkImageCount = artworkImages?.Length ?? 0;
      for (int i = 0; i < artworkImageCount; i++) {
        artworkImages[i].TextureRef.RequestAsset();
      }

      int j = 0;
      for (int unlockItemCount = currentUnlockItems.Count; j < unlockItemCount; j++) {
        currentUnlockItems[j].LoadTextures();
      }
    }

    /// <summary>
    /// The Cache constructor fills only the fields derived from the definition and defaults the
    /// state, so Refresh must follow at once to copy state, queue data and unlock categories before
    /// the title, tooltip and state are drawn.
    /// </summary>
    public void Bind(ref TechnologyInfo technologyInfo) {
      cache = new Cache(ref technologyInfo);
      cache.Refresh(ref technologyInfo);
      title.Text = cache.LocalizedTitle;
      BindUnlocks(technologyInfo.UnlockInfo);
      RefreshTooltip(ref technologyInfo);
      tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget, tooltipTarget);
      RefreshState(ref technologyInfo, instant: true);
      // Without a UI mapper, or without an image of this size, the texture is UITexture.None and
      // each artwork image is disabled.
      UITexture backgroundTexture = (cache.UIMapper)?.GetImage(DataUtils.ImageSize.TechnologyScreenItemBackground) ?? UITexture.None;
      int artworkImageCount = artworkImages?.Length ?? 0;
      for (int i = 0; i < artworkImageCount; i++) {
        UIAbstractImage artworkImage = artworkImages[i];
        if (artworkImage != null) {
          artworkImage.Texture = backgroundTexture;
          artworkImage.enabled = backgroundTexture.IsDefined;
        }
      }

      // A default (zero) filter gives FilterState.None and a white border.
      ApplyFilter(default(UnlockCategory), instant: true);
      IsBound = true;
    }

    /// <summary>
    /// StopEmblematicFx walks currentUnlockItems, so it runs before UnbindUnlocks releases them.
    /// The cache is then reset to its default value.
    /// </summary>
    public void Unbind() {
      IsBound = false;
      emptyProgressGauge.VisibleSelf = true;
      progressGauge.UITransform.VisibleSelf = false;
      StopEmblematicFx();
      UnbindUnlocks();
      tooltip.Unbind(reload: true);
      title.Text = string.Empty;
      cache = default;
    }

    /// <summary>
    /// Builds the rect from the pivot-offset position and the unscaled size, then grows each side
    /// by half the extra size that Scale adds. Example: X 50, Pivot.x 0.5, Width 100, Scale.x 1.2
    /// gives 0..100 before scaling, then -10..110.
    /// </summary>
    public Rect GetLinkableRect() {
      Rect result = default;
      result.xMin = base.UITransform.X - base.UITransform.Pivot.x * base.UITransform.Width;
      result.xMax = result.xMin + base.UITransform.Width;
      result.yMin = base.UITransform.Y - base.UITransform.Pivot.y * base.UITransform.Height;
      result.yMax = result.yMin + base.UITransform.Height;
      result.xMin -= base.UITransform.Width * (base.UITransform.Scale.x - 1f) * 0.5f;
      result.xMax += base.UITransform.Width * (base.UITransform.Scale.x - 1f) * 0.5f;
      result.yMin -= base.UITransform.Height * (base.UITransform.Scale.y - 1f) * 0.5f;
      result.yMax += base.UITransform.Height * (base.UITransform.Scale.y - 1f) * 0.5f;
      return result;
    }

    /// <summary>
    /// A nonzero filter is ANDed with the technology's unlock categories: any overlap gives In,
    /// none gives Out. The border color comes from the mapper for that combined intersection value;
    /// when no mapper matches, it stays white.
    /// </summary>
    public void ApplyFilter(UnlockCategory filter, bool instant) {
      FilterState filterState = FilterState.None;
      Color color = Color.white;
      if (filter != 0) {
        UnlockCategory unlockCategory = filter & cache.UnlockCategories;
        filterState = ((unlockCategory != 0) ? FilterState.In : FilterState.Out);
        UIMapper enumUIMapper = null;
        if (Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper(unlockCategory, out enumUIMapper)) {
          color = enumUIMapper.Color;
        }
      }

      filterBorder.Color = color;
      this.filterState = filterState;
      RefreshStyleTags(instant);
    }

    /// <summary>
    /// Rebuilds the tag set from scratch: the state tag, the filter tag, Queued when the item is in
    /// the queue, and OnGoing whenever the cached IndexInQueue is 0 (this test does not check
    /// IsInQueue).
    /// </summary>
    public void RefreshStyleTags(bool instant = false) {
      additionalTagsListeners.ClearTags();
      additionalTagsListeners.AddTag(TechnologyStateTags[(int)cache.State]);
      additionalTagsListeners.AddTag(FilterStateTags[(int)filterState]);
      if (cache.IsInQueue) {
        additionalTagsListeners.AddTag(TechnologyInQueueTag);
      }

      if (cache.IndexInQueue == 0) {
        additionalTagsListeners.AddTag(TechnologyOnGoingTag);
      }

      additionalTagsListeners.ApplyTags(instant);
    }

    /// <summary>
    /// Unlike Bind, this leaves the title label and the filter state unchanged. It returns whatever
    /// TechnologyUnlockItem.RefreshItems reports for the unlock items.
    /// </summary>
    public bool Refresh(ref TechnologyInfo technologyInfo) {
      cache.Refresh(ref technologyInfo);
      bool result = TechnologyUnlockItem.RefreshItems(ref unlockItemsPool, currentUnlockItems, technologyInfo.UnlockInfo);
      RefreshTooltip(ref technologyInfo);
      RefreshState(ref technologyInfo);
      RefreshStampTags(ref technologyInfo);
      RefreshEmblematicFx();
      return result;
    }

    /// <summary>
    /// Updates only the cached state without redrawing, for callers that afterwards need only
    /// RefreshStyleTags or the public getters.
    /// </summary>
    public void RefreshCache(ref TechnologyInfo technologyInfo) {
      cache.Refresh(ref technologyInfo);
    }

    /// <summary>
    /// Keeps the choice in allTooltipOnLeft so BindUnlocks can apply it to newly bound unlock
    /// items.
    /// </summary>
    public void SetTooltipsOnLeft(bool value) {
      allTooltipOnLeft = value;
      UITransform tooltipAnchor = (allTooltipOnLeft ? leftTooltipAnchor : rightTooltipAnchor);
      UITooltipAnchorMode tooltipAnchorMode = (allTooltipOnLeft ? leftTooltipAnchorMode : rightTooltipAnchorMode);
      tooltip.Anchor = tooltipAnchor;
      tooltip.AnchorMode = tooltipAnchorMode;
      int i = 0;
      for (int count = currentUnlockItems.Count; i < count; i++) {
        currentUnlockItems[i].SetTooltipAnchor(tooltipAnchor, tooltipAnchorMode);
      }
    }

    /// <summary>
    /// The toggle is loaded before base.Load. Unload removes the same subscriptions and unloads the
    /// pool.
    /// </summary>
    protected override void Load() {
      toggle.LoadIfNecessary();
      base.Load();
      unlockItemsPool.Load(unlocksTable, unlockPrefab, LoadUnlock, UnloadUnlock);
      base.UITransform.VisibleGloballyChange += UITransform_VisibleGloballyChange;
      toggle.Switch += Toggle_Switch;
      additionalTagsListeners.Reload();
    }

    protected override void Unload() {
      additionalTagsListeners.Unload();
      toggle.Switch -= Toggle_Switch;
      base.UITransform.VisibleGloballyChange -= UITransform_VisibleGloballyChange;
      unlockItemsPool.Unload();
      base.Unload();
    }

    /// <summary>
    /// The turn count is blank for era index 0 and for completed technologies. The gauge shows when
    /// the technology is not completed and either some research is invested or it heads the queue.
    /// Example: 0% invested at the head shows MainValue 0 and NextValue equal to the gain; 30%
    /// invested but not at the head shows the gauge with the Inactive tag.
    /// </summary>
    protected void RefreshState(ref TechnologyInfo technologyInfo, bool instant = false) {
      TechnologyStates technologyState = technologyInfo.TechnologyState;
      turnCountLabel.Text = ((technologyInfo.TechnologyEraIndex == 0 || technologyState == TechnologyStates.Completed) ? string.Empty : Utils.FormatUtils.FormatDuration(technologyInfo.NumberOfRemainingResearchTurn, true));
      bool isHeadOfQueue = technologyInfo.IndexInQueue == 0;
      var researchInvestedInPercent = technologyInfo.ResearchInvestedInPercent;
      bool visible = technologyState != TechnologyStates.Completed && (researchInvestedInPercent > FixedPoint.Zero | isHeadOfQueue);
      progressGauge.UITransform.VisibleSelf = visible;
      emptyProgressGauge.VisibleSelf = !visible;
      if (visible) {
        progressGauge.MainValue = (float)researchInvestedInPercent;
        progressGauge.NextValue = (float)(researchInvestedInPercent + technologyInfo.ResearchGainInPercent);
        progressGauge.HasNextValue = isHeadOfQueue;
        ref UIStyleController styleController = ref progressGauge.StyleController;
        // AdditionalTagAcc is a shared static accumulator, so it is cleared before each use.
        Utils.DataUtils.AdditionalTagAcc.Clear();
        if (!isHeadOfQueue) {
          Utils.DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Inactive);
        }

        styleController.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc, instant);
      }

      bool isInQueue = technologyInfo.IsInQueue;
      indexInQueueLabel.UITransform.VisibleSelf = isInQueue;
      indexInQueuePadding.VisibleSelf = !isInQueue;
      toggle.State = isInQueue;
      if (isInQueue) {
        // The queue index is zero-based, so the head of the queue shows "1".
        indexInQueueLabel.Text = (technologyInfo.IndexInQueue + 1).ToString();
      }

      lockPictoGroup.VisibleSelf = technologyInfo.TechnologyState == TechnologyStates.LockedByTechnology;
      RefreshStyleTags(instant);
    }

    private void RefreshTooltip(ref TechnologyInfo technologyInfo) {
      tooltipTarget.Title = cache.LocalizedTitle;
      // Appends the research cost to the description in white bold markup, followed by the
      // [ScienceColored] token.
      tooltipTarget.Description = cache.LocalizedDescription + " (<c=FFFFFF><b>" + technologyInfo.ResearchCost.Format() + "</b></c> [ScienceColored])";
      tooltipTarget.DebugInfo = cache.DefinitionName.ToString();
    }

    /// <summary>
    /// Items the pool creates start hidden. UnloadUnlock has nothing to tear down.
    /// </summary>
    private void LoadUnlock(TechnologyUnlockItem item) {
      item.UITransform.VisibleSelf = false;
    }

    private void UnloadUnlock(TechnologyUnlockItem item) {
    }

    /// <summary>
    /// A null unlock array counts as zero unlocks. New items are appended to currentUnlockItems and
    /// sorted with UnlockItemComparer. Their sibling indices are then reset to match the sorted
    /// order, so the table lays them out in that order. Tooltip anchors are reapplied to the new
    /// items before the sort.
    /// </summary>
    private void BindUnlocks(UnlockInfo[] allUnlocks) {
      int unlockCount = allUnlocks?.Length ?? 0;
      unlockItemsPool.ReserveItems(unlockCount);
      for (int i = 0; i < unlockCount; i++) {
        TechnologyUnlockItem unlockItem = unlockItemsPool.GetOrCreateItem(false);
        unlockItem.Bind(ref allUnlocks[i]);
        currentUnlockItems.Add(unlockItem);
      }

      SetTooltipsOnLeft(allTooltipOnLeft);
      currentUnlockItems.Sort(UnlockItemComparer);
      for (int j = 0; j < unlockCount; j++) {
        currentUnlockItems[j].transform.SetSiblingIndex(j);
      }
    }

    private void UnbindUnlocks() {
      // Hands currentUnlockItems back to the pool through the shared static helper, passing 0 as
      // its last argument.
      TechnologyUnlockItem.ReleaseItems(ref unlockItemsPool, currentUnlockItems, 0);
    }

    /// <summary>
    /// Evaluates the flags once and passes them in a closure. "Currently researched" means queued
    /// at index 0; "available" means in the Available state and not queued. Tags are refreshed only
    /// when the stamp is loaded.
    /// </summary>
    private void RefreshStampTags(ref TechnologyInfo technologyInfo) {
      TechnologyStates technologyState = technologyInfo.TechnologyState;
      bool isInQueue = technologyInfo.IsInQueue;
      bool isCurrentlyResearchedTechnology = isInQueue && technologyInfo.IndexInQueue == 0;
      bool isAvailable = technologyState == TechnologyStates.Available && !isInQueue;
      bool isCompleted = technologyState == TechnologyStates.Completed;
      StampUtils.CustomTagger customTagger = delegate (ref UIStamp stamp) {
        TechnologyItem_Tagger(ref stamp, isInQueue, isCurrentlyResearchedTechnology, isAvailable, isCompleted);
      };
      StampUtils.RefreshTagsIfLoaded(ref base.Stamp, customTagger);
    }

    /// <summary>
    /// Clears and re-tags each loaded unlock stamp. An unlock of type ExtraMaxCitySlotNotification
    /// or PlacementBonus tags both itself and this item. At most one help-layer tag is added, in
    /// priority order: completed, currently researched, queued, then available.
    /// </summary>
    private void TechnologyItem_Tagger(ref UIStamp stamp, bool isInQueue, bool isCurrentlyResearchedTechnology, bool isAvailable, bool isCompleted) {
      if (isAvailable) {
        stamp.AddTag(TutorialTags.ButtonAvailableTag);
      }

      bool hasEmpireBonusUnlock = false;
      int i = 0;
      for (int count = currentUnlockItems.Count; i < count; i++) {
        TechnologyUnlockItem technologyUnlockItem = currentUnlockItems[i];
        if (technologyUnlockItem.Stamp.IsLoaded) {
          technologyUnlockItem.Stamp.ClearTags();
          if (technologyUnlockItem.UnlockInfo.UnlockType == UnlockTypes.ExtraMaxCitySlotNotification || technologyUnlockItem.UnlockInfo.UnlockType == UnlockTypes.PlacementBonus) {
            technologyUnlockItem.Stamp.AddTag(TutorialTags.TechnologyUnlockItemEmpireBonusTag);
            hasEmpireBonusUnlock = true;
          }
        }
      }

      if (hasEmpireBonusUnlock) {
        stamp.AddTag(TutorialTags.TechnologyUnlockItemEmpireBonusTag);
      }

      if (isCompleted) {
        stamp.AddTag(HelpLayerTags.ResearchedTag);
      } else if (isCurrentlyResearchedTechnology) {
        stamp.AddTag(HelpLayerTags.CurrentlyResearchedTag);
      } else if (isInQueue) {
        stamp.AddTag(HelpLayerTags.InQueueTag);
      } else if (isAvailable) {
        stamp.AddTag(HelpLayerTags.NotResearchedTag);
      }
    }

    /// <summary>
    /// Blinking needs the technology to be not completed, not queued, globally visible, and to have
    /// at least one emblematic unlock counted by the cache; each unlock also checks its own
    /// element. The shared FX plays only while at least one unlock blinks.
    /// </summary>
    private void RefreshEmblematicFx() {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      bool enable = cache.State != TechnologyStates.Completed && !cache.IsInQueue && cache.NumberOfEmblematicUnlocks > 0;
      bool isVisibleGlobally = base.UITransform.VisibleGlobally;
      bool anyBlinking = false;
      int i = 0;
      for (int count = currentUnlockItems.Count; i < count; i++) {
        TechnologyUnlockItem technologyUnlockItem = currentUnlockItems[i];
        // The cache count is 0 when the snapshot had not yet refreshed at Cache.Refresh, which
        // turns blinking off for every unlock.
        bool shouldBlink = enable & isVisibleGlobally && Utils.GameUtils.IsEmblematicConstructibleFor(technologyUnlockItem.UnlockInfo.UnlockElementName, empireIndex);
        anyBlinking |= shouldBlink;
        technologyUnlockItem.SetEmblematicBlinkVisible(shouldBlink);
      }

      FXUtils.StartOrStopFX(emblematicFx, anyBlinking, ref isPlayingEmblematicFx);
    }

    private void StopEmblematicFx() {
      int i = 0;
      for (int count = currentUnlockItems.Count; i < count; i++) {
        currentUnlockItems[i].SetEmblematicBlinkVisible(visibility: false);
      }

      FXUtils.StopFX(emblematicFx, ref isPlayingEmblematicFx);
    }

    /// <summary>
    /// Blinking depends on global visibility, so any change re-evaluates the FX.
    /// </summary>
    private void UITransform_VisibleGloballyChange(bool value) {
      RefreshEmblematicFx();
    }

    /// <summary>
    /// Notifies the tutorial controller with this item's stamp before raising Switch.
    /// </summary>
    private void Toggle_Switch(IUIToggle toggle, bool value) {
      Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref base.Stamp);
      this.Switch?.Invoke(this, value);
    }
    [NonSerialized]
    TitleAndDescription tooltipTarget = new TitleAndDescription();
    List<TechnologyUnlockItem> currentUnlockItems = new List<TechnologyUnlockItem>();
    [Header("Base")]
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UITooltip tooltip;

    [SerializeField]
    private UITransform leftTooltipAnchor;

    [SerializeField]
    private UITooltipAnchorMode leftTooltipAnchorMode;

    [SerializeField]
    private UITransform rightTooltipAnchor;

    [SerializeField]
    private UITooltipAnchorMode rightTooltipAnchorMode;

    [NonSerialized]
    private bool allTooltipOnLeft;
    [SerializeField]
    private UILabel turnCountLabel;

    [SerializeField]
    private UIAbstractImage[] artworkImages;

    [SerializeField]
    private UIFx.UIFxRenderer emblematicFx;

    /// <summary>
    /// Tracks whether emblematicFx is playing; FXUtils reads and updates it by ref.
    /// </summary>
    private bool isPlayingEmblematicFx;
    [Header("State")]
    [SerializeField]
    private UILabel indexInQueueLabel;

    [SerializeField]
    private UITransform indexInQueuePadding;

    [SerializeField]
    private LinearGauge progressGauge;

    [SerializeField]
    private UITransform emptyProgressGauge;

    [SerializeField]
    private StyleAdditionalTagListeners additionalTagsListeners;

    [SerializeField]
    private UITransform lockPictoGroup;

    [SerializeField]
    private UIAbstractImage filterBorder;

    [Header("Unlocks")]
    [SerializeField]
    private UITable1D unlocksTable;

    [SerializeField]
    private PrefabReference unlockPrefab;

    /// <summary>
    /// Passed by ref to the static TechnologyUnlockItem helpers so they can update this field in
    /// place.
    /// </summary>
    private Cyrotor.Mercury.UI.Helpers.Pool<TechnologyUnlockItem> unlockItemsPool;
    [Header("Interaction")]
    [SerializeField]
    private UIToggle toggle;

    [SerializeField]
    [Tooltip("Edition")]
    private UIDragArea dragArea;

    /// <summary>
    /// Only ApplyFilter writes this value; RefreshStyleTags reads it to pick a filter tag.
    /// </summary>
    private FilterState filterState;
    private Cache cache;
    /// <summary>
    /// None means no filter is active; In and Out say whether the technology has an unlock in the
    /// filtered categories.
    /// </summary>
    public enum FilterState {
      None,
      In,
      Out
    }

    /// <summary>
    /// The readonly fields are fixed by the constructor from the definition. Refresh rewrites the
    /// other fields in place, which works because the owning field is not readonly.
    /// </summary>
    private struct Cache {
      public readonly StaticString DefinitionName;

      public readonly TechnologyUIMapper UIMapper;

      public readonly string LocalizedTitle;

      public readonly string LocalizedDescription;

      public UnlockCategory UnlockCategories;

      public int NumberOfEmblematicUnlocks;

      public TechnologyStates State;

      public int IndexInQueue;

      public bool IsInQueue;

      /// <summary>
      /// When the definition has no TechnologyUIMapper, both texts become error text. Until Refresh
      /// runs, the state is LockedByEra and IndexInQueue is -1.
      /// </summary>
      public Cache(ref TechnologyInfo technologyInfo) {
        DefinitionName = technologyInfo.TechnologyDefinitionName;
        UIMapper = Utils.DataUtils.GetUIMapper<TechnologyUIMapper>(DefinitionName);
        if (UIMapper != null) {
          LocalizedTitle = Utils.TextUtils.Localize(UIMapper.Title, false);
          LocalizedDescription = Utils.TextUtils.Localize(UIMapper.Description, false);
        } else {
          LocalizedTitle = Utils.TextUtils.ErrorText(DefinitionName.ToString());
          LocalizedDescription = Utils.TextUtils.ErrorText("Missing TechnologyUIMapper");
        }

        NumberOfEmblematicUnlocks = 0;
        State = TechnologyStates.LockedByEra;
        IndexInQueue = -1;
        IsInQueue = false;
        UnlockCategories = default(UnlockCategory);
      }

      /// <summary>
      /// Before the game snapshot's first refresh, empireIndex is -1 and no emblematic unlock is
      /// counted. UnlockCategories is the OR of all unlock categories. Example: unlocks in A, B and
      /// A give A|B.
      /// </summary>
      public void Refresh(ref TechnologyInfo technologyInfo) {
        int empireIndex;
        if (!Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted) {
          empireIndex = -1;
        } else {
          empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        }

        State = technologyInfo.TechnologyState;
        IndexInQueue = technologyInfo.IndexInQueue;
        IsInQueue = technologyInfo.IsInQueue;
        UnlockCategories = default(UnlockCategory);
        NumberOfEmblematicUnlocks = 0;
        int i = 0;
        for (int unlockCount = technologyInfo.UnlockInfo.Length; i < unlockCount; i++) {
          ref UnlockInfo unlockInfo = ref technologyInfo.UnlockInfo[i];
          UnlockCategories |= unlockInfo.UnlockCategory;
          if (empireIndex >= 0 && Utils.GameUtils.IsEmblematicConstructibleFor(unlockInfo.UnlockElementName, empireIndex)) {
            NumberOfEmblematicUnlocks++;
          }
        }
      }
    }
  }
}
