/*
 * Drives the part of the religion tenets screen that shows the local religion (title, leader,
 * holy-site image and an affinity drop list) and, once a tenet is picked, that tenet's title,
 * effects and confirm and cancel buttons. Refresh reads everything from the religion snapshots,
 * while SelectTenet changes which tenet is shown and moves between the two states with two chained
 * animators. Showing plays the resize animator forward and then the fade animator forward; hiding
 * plays the fade reversed and then the resize reversed. The InProgressChange handlers, subscribed
 * in Load, do this chaining and swap which elements are visible. The affinity list is cached and
 * reconciled with the snapshot so the drop list is only rebound when an entry changes.
 */
using System;
using System.Linq;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Common;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ReligionTenetsScreen_SelectionGroup : UIComponent
  {

    [Header("Local Religion")]
    [SerializeField]
    private UILabel religionTitle;
    [SerializeField]
    private UIDropList religionTitleDroplist;
    [SerializeField]
    private UILabel religionLeaderLabel;
    [SerializeField]
    private UIImage holySiteImage;
    [SerializeField]
    private ControlBannerReligionPopup_NextReligionTenetGroup nextTenetGroup;
    [SerializeField]
    private UITransform content;

    [Header("Selected Tenet")]
    [SerializeField]
    private UITransform tenetContent;
    [SerializeField]
    private UILabel tenetTitle;
    [SerializeField]
    private UIScrollView tenetEffectsScrollview;
    [SerializeField]
    private UILabel tenetEffectsLabel;
    [SerializeField]
    private SquircleButton confirmButton;
    [SerializeField]
    private SquircleButton cancelButton;

    /// <summary>
    /// Cached drop list entries: slot 0 is always the local religion itself, with an empty Name,
    /// and the rest follow the snapshot order. Drop list indices index straight into this list.
    /// </summary>
    [NonSerialized]
    private ListOfStruct<ReligionUISnapshot.ReligionAffinityData> allReligionAffinityData = new ListOfStruct<ReligionUISnapshot.ReligionAffinityData>();

    [Header("Transition")]
    [SerializeField]
    private UIAnimatorComponent resizeAnimator;
    [SerializeField]
    private UIAnimatorComponent fadeAnimator;



    public SquircleButton ConfirmButton
    {
      get { return this.confirmButton; }
    }

    public SquircleButton CancelButton
    {
      get { return this.cancelButton; }
    }

    /// <summary>
    /// -1 means no tenet is selected; any other value indexes the snapshot's TenetInfo and
    /// CanChooseTenetFailureFlagsByTenetIndex arrays.
    /// </summary>
    public int TenetIndex { get; private set; } = -1;
    /// <summary>
    /// Empty means the drop list is on the local religion entry rather than on a specific affinity;
    /// it also decides which holy-site image is shown.
    /// </summary>
    public StaticString AffinityName { get; private set; } = StaticString.Empty;

    public void Refresh()
    {
      this.RefreshReligion();

      // RefreshTenet indexes the tenet arrays directly, so it must not run while TenetIndex is -1.
      if (this.TenetIndex >= 0)
      {
        this.RefreshTenet();
      }

      this.RefreshStampTags();
    }

    public void Clear()
    {
      this.religionTitleDroplist.Unbind();

      // With the cache emptied, the next RefreshReligionAffinityData takes its Add branch, reports
      // a change and rebinds the drop list from scratch. TenetIndex is left unchanged.
      this.allReligionAffinityData.Clear();
      this.AffinityName = StaticString.Empty;
    }

    public void SelectTenet(int tenetIndex, bool instant)
    {
      // Both flags are taken before TenetIndex is overwritten, so PlayAnimations can tell showing
      // from nothing apart from switching between tenets.
      bool anyPreviousSelection = this.TenetIndex >= 0;
      bool anySelection = tenetIndex >= 0;

      // Playing animations
      if (tenetIndex != this.TenetIndex)
      {
        if (anySelection)
        {
          this.TenetIndex = tenetIndex;
          this.RefreshTenet();
          this.RefreshStampTags();
          // Scrolls the new tenet's effects back to the top instead of keeping the previous
          // tenet's scroll offset.
          this.tenetEffectsScrollview.ResetVertically(false);

          if (!instant)
          {
            this.PlayAnimations(true, anyPreviousSelection);
          }
        }
        else
        {
          // Deselecting while nothing was selected plays no animation, but the buttons below are
          // still disabled.
          if (anyPreviousSelection)
          {
            this.TenetIndex = -1;
            this.PlayAnimations(false, true);
          }


          this.confirmButton.UITransform.InteractiveSelf = false;
          this.cancelButton.UITransform.InteractiveSelf = false;
        }
      }
      // This also runs when the index is unchanged, so an instant call always snaps both animators
      // and the visibility to the final state.
      if (instant)
      {
        this.ResetAnimations(anySelection);
      }
    }

    protected override void Load()
    {
      // Loading mendatory references.
      this.confirmButton.LoadIfNecessary();
      this.cancelButton.LoadIfNecessary();
      this.resizeAnimator.LoadIfNecessary();
      this.fadeAnimator.LoadIfNecessary();
      this.religionTitleDroplist.LoadIfNecessary();

      base.Load();
      // Only after Load is the AnimatorComponent able to retrieve data from associated blueprint.
      this.resizeAnimator.InProgressChange += this.ResizeAnimator_InProgressChange;
      this.fadeAnimator.InProgressChange += this.FadeAnimator_InProgressChange;

      this.religionTitleDroplist.Configure(this.BindReligionTitleDroplistItem, this.UnbindReligionTitleDroplistItem);
      this.religionTitleDroplist.SelectionChange += this.ReligionTitleDroplist_SelectionChange;
    }

    protected override void Unload()
    {
      this.resizeAnimator.InProgressChange -= this.ResizeAnimator_InProgressChange;
      this.fadeAnimator.InProgressChange -= this.FadeAnimator_InProgressChange;

      base.Unload();
    }

    /// <summary>
    /// Picks which animator to start or reverse from the current animator state. Showing from
    /// nothing while idle runs resize forward and the fade follows through
    /// ResizeAnimator_InProgressChange. If the fade is running, for example mid-hide, it restarts
    /// forward. If the resize is running, it only turns forward. Switching between tenets replays
    /// the fade unless the resize is still running. Hiding while idle runs the fade reversed from
    /// its end. Otherwise whichever animator is running is turned around.
    /// </summary>
    private void PlayAnimations(bool anySelection, bool anyPreviousSelection)
    {
      bool isResizeAnimating = this.resizeAnimator.InProgress;
      bool isFadeAnimating = this.fadeAnimator.InProgress;

      if (anySelection)
      {
        if (!anyPreviousSelection)
        {
          if (!isResizeAnimating && !isFadeAnimating)
          {
            this.resizeAnimator.IsReversed = false;
            this.resizeAnimator.ResetToBeginning(true);
            this.resizeAnimator.Play();
          }
          else if (isFadeAnimating)
          {
            this.fadeAnimator.IsReversed = false;
            this.fadeAnimator.ResetToBeginning(true);
            this.fadeAnimator.Play();
          }
          else if (isResizeAnimating)
          {
            this.resizeAnimator.IsReversed = false;
          }
        }
        else if (!isResizeAnimating)
        {
          this.fadeAnimator.IsReversed = false;
          this.fadeAnimator.ResetToBeginning(true);
          this.fadeAnimator.Play();
        }
      }
      else
      {
        if (anyPreviousSelection)
        {
          if (!isFadeAnimating && !isResizeAnimating)
          {
            this.fadeAnimator.IsReversed = true;
            this.fadeAnimator.ResetToEnd(true);
            this.fadeAnimator.Play();
          }
          else if (isFadeAnimating)
          {
            this.fadeAnimator.IsReversed = true;
          }
          else if (isResizeAnimating)
          {
            this.resizeAnimator.IsReversed = true;
          }
        }
      }
    }

    /// <summary>
    /// Ratio 1 is the fully shown state and 0 the hidden one. Pausing first keeps a running
    /// animator from moving away from the snapped ratio.
    /// </summary>
    private void ResetAnimations(bool anySelection)
    {
      this.resizeAnimator.Pause();
      this.resizeAnimator.ResetAtRatio(anySelection ? 1 : 0, true);

      this.fadeAnimator.Pause();
      this.fadeAnimator.ResetAtRatio(anySelection ? 1 : 0, true);

      this.ResetVisibilityStates(anySelection);
    }

    /// <summary>
    /// Selected: tenet content and drop list visible, plain religion title hidden. Not selected:
    /// the reverse.
    /// </summary>
    private void ResetVisibilityStates(bool anySelection)
    {
      this.tenetContent.VisibleSelf = anySelection;
      this.religionTitle.UITransform.VisibleSelf = !anySelection;
      this.religionTitleDroplist.UITransform.VisibleSelf = anySelection;
    }

    private void RefreshReligion()
    {
      int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      int localReligionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;

      if (localReligionIndex >= 0)
      {
        ref ReligionInfo localReligion = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[localReligionIndex];
        int localReligionLeader = localReligion.LeaderEmpireIndex;

        this.religionTitle.Text = localReligion.Name.ToString();

        if (this.RefreshReligionAffinityData()) // true if some sorting occured => needs refreshing the droplist too.
        {
          this.RefreshDroplistSelection();
        }

        // The leader text uses the "you" key when the leading empire is the local one and the
        // "them" key otherwise. A negative index means the religion has no leader.
        if (localReligionLeader >= 0)
        {
          this.religionLeaderLabel.Text = Utils.TextUtils.Localize(localReligionLeader == localEmpireIndex ? "%ControlBannerReligionPopupLeaderYouTitle" : "%ControlBannerReligionPopupLeaderThemTitle", Utils.GameUtils.GetEmpireName(localReligionLeader, EmpireColor.ScreenStandardEmpire, false, false), false);
        }
        else
        {
          this.religionLeaderLabel.Text = "%ControlBannerReligionPopupLeaderNoneTitle";
        }
      }
      else
      {
        // Without a local religion, only a fixed title is shown. The drop list and cache are left
        // untouched.
        this.religionTitle.Text = "%Civics_Religion06_Choice01Title";
        this.religionLeaderLabel.Text = string.Empty;
      }

      this.RefreshHolySiteImage();
      this.nextTenetGroup.Refresh();
    }

    private void RefreshHolySiteImage()
    {
      int localReligionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;

      if (localReligionIndex >= 0)
      {
        ref ReligionInfo localReligion = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[localReligionIndex];

        // With no affinity chosen, the religion's own image is shown; otherwise the chosen
        // affinity's tooltip-size image. The image is turned off when no texture resolves.
        this.holySiteImage.Texture = StaticString.IsNullOrEmpty(this.AffinityName) ? Utils.GameUtils.Religion.FindImage(ref localReligion) : Utils.DataUtils.GetImage(this.AffinityName, Helpers.DataUtils.ImageSize.Tooltip);
        this.holySiteImage.enabled = this.holySiteImage.TextureRef.IsDefined;
      }
      else
      {
        this.holySiteImage.enabled = false;
      }
    }

    private void BindReligionTitleDroplistItem(UITransform item, object entry)
    {
      ReligionUISnapshot.ReligionAffinityData affinityData = (ReligionUISnapshot.ReligionAffinityData)entry;

      item.GetComponentInChildren<UILabel>().Text = affinityData.Title;

      // The local religion entry has an empty Name, so its icon comes from the religion's affinity
      // reference instead.
      StaticString iconName = StaticString.IsNullOrEmpty(affinityData.Name) ? Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo().ReligionAffinityReference : affinityData.Name;
      UITexture texture = UITexture.None;

      if (!StaticString.IsNullOrEmpty(iconName))
      {
        texture = Utils.DataUtils.GetImage(iconName, Helpers.DataUtils.ImageSize.Picto);
      }
      UIImage pictoImage = item.GetComponentInChildren<UIImage>();

      pictoImage.Texture = texture;
      pictoImage.UITransform.VisibleSelf = texture.IsDefined;

      // Entries with any pick failure stay listed but cannot be chosen; their tooltip lists the
      // failures.
      item.InteractiveSelf = affinityData.CanBePickedFailures == 0;

      UITooltip tooltip = item.GetComponent<UITooltip>();

      if (tooltip != null)
      {
        tooltip.Message = FailureUtils.GenerateFailures(affinityData.CanBePickedFailures).Translate(false);
      }
    }

    private void UnbindReligionTitleDroplistItem(UITransform item)
    {
    }

    private void RefreshTenet()
    {
      ref TenetInfo tenetInfo = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo.Data[this.TenetIndex];
      // On an unknown definition, the raw definition name is shown and confirm is disabled. The
      // cancel button keeps its previous state here.
      if (!Utils.GameUtils.Religion.TryGetTenetDefinition(tenetInfo.TenetDefinitionName, out TenetDefinition tenetDef))
      {
        Diagnostics.LogError("Invalid TenetDefinition '{0}'", tenetInfo.TenetDefinitionName);

        this.tenetTitle.Text = tenetInfo.TenetDefinitionName.ToString();
        this.tenetEffectsLabel.Text = string.Empty;

        this.confirmButton.UITransform.InteractiveSelf = false;
        return;
      }

      this.tenetTitle.Text = Utils.DataUtils.GetTitle(tenetInfo.TenetDefinitionName);
      this.tenetEffectsLabel.Text = tenetDef.TranslateEffects();

      ReligionFailureFlags canChooseTenetFailures = Snapshots.ReligionUISnapshot.PresentationData.CanChooseTenetFailureFlagsByTenetIndex[this.TenetIndex];

      // Confirm is enabled only when no failure flag is set for the tenet, the same test
      // SelectionGroup_Tagger uses.
      this.confirmButton.UITransform.InteractiveSelf = canChooseTenetFailures == 0;
      this.cancelButton.UITransform.InteractiveSelf = true;
    }

    /// <summary>
    /// Rebuilds the cache in snapshot order after the local entry and reports whether any entry was
    /// added, removed or changed title or failures. Each snapshot entry is searched from nextIndex;
    /// a found old slot is compared and overwritten with Empty, and the snapshot entry is inserted
    /// at nextIndex. Example: old [local, A], snapshot [A, C]: A is found at 1, overwritten and
    /// reinserted, giving [local, A, Empty]; C is not found, so this is a change, giving [local, A,
    /// C, Empty]; Resize(3) then drops the tail.
    /// </summary>
    private bool RefreshReligionAffinityData()
    {
      bool anyAffinityDataChange = false;
      int nextIndex = 0;

      ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo();

      string religionTitle = religionInfo.Name.ToString();
      // The local entry is rebuilt on each call so renames of the religion are picked up; its
      // failures are always 0, so it is always selectable.
      ReligionUISnapshot.ReligionAffinityData localAffinity = new ReligionUISnapshot.ReligionAffinityData
      {
        Name = StaticString.Empty,
        Title = religionTitle,
        LowerTitle = religionTitle.ToLower(),
        CanBePickedFailures = 0
      };

      if (this.allReligionAffinityData.Length >= 1)
      {
        ref var currentLocalAffinity = ref this.allReligionAffinityData.Data[0];
        anyAffinityDataChange |= currentLocalAffinity.LowerTitle != localAffinity.LowerTitle;
        anyAffinityDataChange |= currentLocalAffinity.CanBePickedFailures != localAffinity.CanBePickedFailures;

        this.allReligionAffinityData.Data[0] = localAffinity;
      }
      else
      {
        this.allReligionAffinityData.Add(ref localAffinity);
        anyAffinityDataChange = true;
      }

      ++nextIndex;

      ReligionUISnapshot.ReligionAffinityData[] allPresentationAffinityData = Snapshots.ReligionUISnapshot.PresentationData.AllReligionAffinityData;
      int numPresentationAffinityData = allPresentationAffinityData != null ? allPresentationAffinityData.Length : 0;

      for (int presentationIndex = 0; presentationIndex < numPresentationAffinityData; ++presentationIndex)
      {
        ref ReligionUISnapshot.ReligionAffinityData presentationAffinityData = ref allPresentationAffinityData[presentationIndex];

        // Skips the entry that is the religion's own affinity, already shown as slot 0, and any
        // entry with failure bit 0x10000 set.
        if (religionInfo.ReligionAffinityReference == presentationAffinityData.Name || ((int)presentationAffinityData.CanBePickedFailures & 0x10000) != 0)
        {
          continue;
        }

        // Searching from nextIndex ignores entries already placed in this pass.
        int currentIndex = this.IndexOfReligionAffinityData(presentationAffinityData.Name, nextIndex);

        if (currentIndex >= 0)
        {
          ref var currentAffinityData = ref this.allReligionAffinityData.Data[currentIndex];

          anyAffinityDataChange |= currentAffinityData.LowerTitle != presentationAffinityData.LowerTitle;
          anyAffinityDataChange |= currentAffinityData.CanBePickedFailures != presentationAffinityData.CanBePickedFailures;

          this.allReligionAffinityData.Data[currentIndex] = ReligionUISnapshot.ReligionAffinityData.Empty;
        }
        else
        {
          anyAffinityDataChange = true;
        }

        this.allReligionAffinityData.Insert(nextIndex++, ref presentationAffinityData);
      }

      int numOldAffinityData = this.allReligionAffinityData.Length;

      // Any leftover slot past nextIndex whose Name is set is an old entry that is no longer in
      // the snapshot, so it counts as a removal.
      for (int oldIndex = nextIndex; oldIndex < numOldAffinityData; ++oldIndex)
      {
        if (!StaticString.IsNullOrEmpty(this.allReligionAffinityData.Data[oldIndex].Name))
        {
          anyAffinityDataChange = true;
          break;
        }
      }

      this.allReligionAffinityData.Resize(nextIndex);

      if (anyAffinityDataChange)
      {
        this.religionTitleDroplist.Bind(this.allReligionAffinityData.Data);
      }

      return anyAffinityDataChange;
    }

    private void RefreshDroplistSelection()
    {
      // Keeps the current affinity if it still exists and is pickable; otherwise falls back to
      // slot 0, the local religion, and clears AffinityName.
      int affinityDataIndex = this.IndexOfReligionAffinityData(this.AffinityName);

      if (affinityDataIndex < 0 || this.allReligionAffinityData.Data[affinityDataIndex].CanBePickedFailures != 0)
      {
        this.AffinityName = StaticString.Empty;
        affinityDataIndex = 0;
      }

      this.religionTitleDroplist.SelectIndex(affinityDataIndex, false, true);
    }

    private void RefreshStampTags()
    {
      Helpers.StampUtils.RefreshTagsIfLoaded(ref this.content.Stamp, this.SelectionGroup_Tagger);
    }

    private bool SelectionGroup_Tagger(out StaticString tag)
    {
      tag = StaticString.Empty;

      // The help tag is set only when a tenet is selected and could be confirmed.
      if (this.TenetIndex >= 0 && Snapshots.ReligionUISnapshot.PresentationData.CanChooseTenetFailureFlagsByTenetIndex[this.TenetIndex] == 0)
      {
        tag = HelpLayerTags.TenetToConfirmTag;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the first index at or after startingIndex whose Name matches, or -1.
    /// </summary>
    private int IndexOfReligionAffinityData(StaticString name, int startingIndex = 0)
    {
      int dataCount = this.allReligionAffinityData.Length;
      for (int i = startingIndex; i < dataCount; ++i)
      {
        if (this.allReligionAffinityData.Data[i].Name == name)
        {
          return i;
        }
      }
      return -1;
    }

    private void ResizeAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
    {
      // A finished forward resize starts the forward fade. A finished reversed resize is the end
      // of hiding, so nothing follows.
      if (!inProgress && !source.IsReversed)
      {
        this.fadeAnimator.IsReversed = false;
        this.fadeAnimator.ResetToBeginning(true);
        this.fadeAnimator.Play();
      }
    }

    private void FadeAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
    {
      if (inProgress)
      {
        // The elements are swapped as soon as the forward fade starts, so the tenet content fades
        // in rather than appearing after it.
        if (!source.IsReversed)
        {
          this.ResetVisibilityStates(true);
        }
      }
      else if (source.IsReversed)
      {
        // Only when the reversed fade has fully ended are the elements swapped back and the resize
        // run reversed from its end, completing the hide.
        this.ResetVisibilityStates(false);

        this.resizeAnimator.IsReversed = true;
        this.resizeAnimator.ResetToEnd(true);
        this.resizeAnimator.Play();
      }
    }

    private void ReligionTitleDroplist_SelectionChange(IUIDropList source, int index)
    {
      // The index matches the cache because the drop list was bound to this same array.
      this.AffinityName = this.allReligionAffinityData.Data[index].Name;
      this.RefreshHolySiteImage();
    }
  }
}
