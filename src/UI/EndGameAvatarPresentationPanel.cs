/*
 * Runs the end-game presentation, which walks through empires and their eras one at a time and
 * shows each empire's avatar, culture, fame breakdown and timeline position. Bind builds the
 * visiting order, with the player first and then the leading rivals, and Show starts the walk.
 * Each navigation call sets a requested empire and era and plays the hide animations. The
 * animators' end events then copy the request into the current indices, refresh the sub-panels and
 * play the matching show animation. The end of the era show starts the fame breakdown, and when it
 * ends the panel moves to the next era or empire or stops, while Hide interrupts the chain and
 * reports back once the player hide animation ends.
 */
using Cyrotor.UI.Bindings;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class EndGameAvatarPresentationPanel : UIComponent
  {
    [HeaderAttribute("Sub-Panels")]
    [SerializeField]
    private EndGameAvatarPresentationPanel_AvatarGroup avatarGroup;
    [SerializeField]
    private EndGameAvatarPresentationPanel_CurrentCultureGroup currentCultureGroup;
    [SerializeField]
    private EndGameAvatarPresentationPanel_FameGroup fameGroup;
    [SerializeField]
    private EndGameAvatarPresentationPanel_TimelineGroup timelineGroup;
    [HeaderAttribute("Buttons")]
    [SerializeField]
    private UITransform buttonsContainer;
    [SerializeField]
    private UIButton nextEmpireButton;
    [SerializeField]
    private UIButton previousEmpireButton;
    [SerializeField]
    private UIButton nextEraButton;
    [SerializeField]
    private UIButton previousEraButton;
    [HeaderAttribute("Animations")]
    [SerializeField]
    private float pauseDuration = 3f;
    [SerializeField]
    private UIAnimatorComponent showPlayerAnimation;
    [SerializeField]
    private UIAnimatorComponent hidePlayerAnimation;
    [SerializeField]
    private UIAnimatorComponent showEraAnimation;
    [SerializeField]
    private UIAnimatorComponent hideEraAnimation;
    /// <summary>
    /// Maps animator event names to the handlers that continue the hide and show chain; Load builds
    /// it and Unload sets it to null.
    /// </summary>
    private Dictionary<StaticString, Action> animationEvents;
    /// <summary>
    /// Empire indices in visiting order, filled by FillOrderedEmpireList with at most four entries.
    /// </summary>
    private List<int> orderedEmpireIndices = new List<int>(4);
    /// <summary>
    /// Position in orderedEmpireIndices of the requested empire; -1 until Show, and IndexOf can
    /// also set it to -1 for an empire that is not in the list.
    /// </summary>
    private int requestedOrderedEmpireIndex = -1;
    /// <summary>
    /// The current indices describe what is displayed, while the requested ones are set by
    /// PlayEmpireAndEra and copied over by ApplyPendingData once a hide animation ends.
    /// </summary>
    private int currentEmpireIndex = -1;
    private int currentEraIndex = -1;
    private int requestedEmpireIndex = -1;
    private int requestedEraIndex = -1;
    private UIAnimatorComponent[] allAnimations;
    /// <summary>
    /// Callback passed to Hide, invoked and then cleared when the player hide animation ends.
    /// </summary>
    private Action hideEnded;
    /// <summary>
    /// Set by Hide and cleared by Show; while it is set, PlayEmpireAndEra and the end handlers stop
    /// advancing the presentation.
    /// </summary>
    private bool isHiding;
    /// <summary>
    /// Position flags recomputed by ApplyPendingData; they drive the button state and the automatic
    /// advance.
    /// </summary>
    private bool isFirstEmpire;
    private bool isLastEmpire;
    private bool isFirstEraOfEmpire;
    private bool isLastEraOfEmpire;
    private UITransform endGameButtonsContainer;

    /// <summary>
    /// Raised at the end of every UpdateButtons call that has a subscriber.
    /// </summary>
    public event Action UpdateGameWindowButtons;

    /// <summary>
    /// True until the last era of the last ordered empire has been applied.
    /// </summary>
    public bool InProgress => !this.isLastEmpire || !this.isLastEraOfEmpire;

    public void Bind(UITransform endGameRightButtonsContainer)
    {
      // The panel stays hidden until Show, and the current indices are reset to -1 so that the
      // first request always counts as an empire change.
      this.UITransform.VisibleSelf = false;
      Mercury.Interop.EndGameSnapshot.Data presentationData = Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData;
      this.endGameButtonsContainer = endGameRightButtonsContainer;
      // Keeps the right offset of buttonsContainer in step with the end-game buttons container;
      // Unbind detaches the handler.
      this.endGameButtonsContainer.GlobalPositionOrSizeChange += new Action<bool, bool>(this.ButtonsContainer_GlobalPositionOrSizeChange);
      this.currentEmpireIndex = -1;
      this.currentEraIndex = -1;
      this.requestedEmpireIndex = -1;
      this.FillOrderedEmpireList(presentationData);
      this.timelineGroup.Bind(presentationData.StartingEraIndex, presentationData.EndingEraIndex);
    }

    public void Unbind()
    {
      this.avatarGroup.Unbind();
      this.fameGroup.Unbind();
      this.timelineGroup.Unbind();
      this.orderedEmpireIndices.Clear();
      if ((UnityEngine.Object) this.endGameButtonsContainer != (UnityEngine.Object) null)
      {
        this.endGameButtonsContainer.GlobalPositionOrSizeChange -= new Action<bool, bool>(this.ButtonsContainer_GlobalPositionOrSizeChange);
        this.endGameButtonsContainer = (UITransform) null;
      }
    }

    public void SpecificUpdate() => this.avatarGroup.SpecificUpdate();

    public void Show()
    {
      this.isHiding = false;
      // Starts at the first ordered empire, the player, and at era 0, which PlayEmpireAndEra
      // clamps up to StartingEraIndex. Because the current empire is -1, the instant hide counts
      // as an empire change, so OnEndHidePlayerAnimation runs directly and plays
      // showPlayerAnimation.
      this.UITransform.VisibleSelf = true;
      this.requestedOrderedEmpireIndex = 0;
      this.PlayEmpireAndEra(this.orderedEmpireIndices[this.requestedOrderedEmpireIndex], 0, true, false, false);
    }

    public void Hide(Action onHideEnded)
    {
      // The hide animations' end events check isHiding: the era handler then does nothing, and the
      // player handler hides the panel and calls onHideEnded.
      this.isHiding = true;
      this.hideEnded = onHideEnded;
      this.showEraAnimation.Pause();
      this.showPlayerAnimation.Pause();
      this.hideEraAnimation.Play();
      this.hidePlayerAnimation.Play();
    }

    public void PlayEmpireAndEra(
      int empireIndex,
      int eraIndex,
      bool instantHideCurrentData,
      bool instantShowNextData,
      bool waitBeforeShow)
    {
      // Ignored while hiding, so no new show chain can start.
      if (this.isHiding)
        return;
      // Re-syncs the ordered position when the empire passed in differs from the one stored at
      // requestedOrderedEmpireIndex or that position is out of range, as with a call from NextEra.
      if (this.requestedOrderedEmpireIndex < 0 || this.requestedOrderedEmpireIndex >= this.orderedEmpireIndices.Count || empireIndex != this.orderedEmpireIndices[this.requestedOrderedEmpireIndex])
        this.requestedOrderedEmpireIndex = this.orderedEmpireIndices.IndexOf(empireIndex);
      Mercury.Interop.EndGameSnapshot.Data presentationData = Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData;
      // The empire is clamped to the fame array and the era to the range from StartingEraIndex to
      // the empire's last era. NextEmpire passes era -1, which becomes StartingEraIndex, and
      // NextEra stepping to era 4 when the last era is 3 replays era 3.
      this.requestedEmpireIndex = Mathf.Clamp(empireIndex, 0, presentationData.FinalFamePerEmpireIndex.Length - 1);
      this.requestedEraIndex = Mathf.Clamp(eraIndex, presentationData.StartingEraIndex, this.GetLastEraIndexOfEmpire(presentationData, this.requestedEmpireIndex));
      bool hasEmpireChanged = this.requestedEmpireIndex != this.currentEmpireIndex;
      // Three modes. Instant show applies the request at once and jumps to the end of the
      // breakdown, and instant hide skips the hide animations and calls their end handlers
      // directly. Otherwise the hide animations play, optionally after pauseDuration, and their
      // end events continue the chain.
      if (instantShowNextData)
      {
        this.ApplyPendingData();
        this.Refresh(hasEmpireChanged);
        this.ResetAllAnimations(true, true);
        // Going straight to OnEraBreakdownFinished also triggers the automatic advance outside god
        // mode.
        this.OnEraBreakdownFinished();
      }
      else if (instantHideCurrentData)
      {
        // When only the era changes, OnEndHideEraAnimation applies the request itself, so the
        // player handler is skipped. When the empire changes, the era handler returns early and
        // OnEndHidePlayerAnimation applies the request.
        this.ResetAllAnimations(!hasEmpireChanged);
        this.OnEndHideEraAnimation();
        if (!hasEmpireChanged)
          return;
        this.OnEndHidePlayerAnimation();
      }
      else
      {
        this.ResetAllAnimations(true, true);
        if (waitBeforeShow)
        {
          Cyrotor.Framework.UnityCoroutine.StartCoroutine<UIAnimatorComponent>((MonoBehaviour) this, new Func<UIAnimatorComponent, IEnumerator>(this.WaitAndStartAnimation), this.hideEraAnimation, (EventHandler<CoroutineExceptionEventArgs>) null);
          // The player hide runs only on an empire change, and its end event, rather than the
          // era's, then applies the request.
          if (!hasEmpireChanged)
            return;
          Cyrotor.Framework.UnityCoroutine.StartCoroutine<UIAnimatorComponent>((MonoBehaviour) this, new Func<UIAnimatorComponent, IEnumerator>(this.WaitAndStartAnimation), this.hidePlayerAnimation, (EventHandler<CoroutineExceptionEventArgs>) null);
        }
        else
        {
          this.hideEraAnimation.Play();
          if (!hasEmpireChanged)
            return;
          this.hidePlayerAnimation.Play();
        }
      }
    }

    public void NextEmpire(bool reverse, bool waitBeforeShow)
    {
      // The upper clamp is Count - 1, so stepping past the last empire replays the last empire.
      this.requestedOrderedEmpireIndex = Mathf.Clamp(this.requestedOrderedEmpireIndex + (reverse ? -1 : 1), 0, this.orderedEmpireIndices.Count - 1);
      this.PlayEmpireAndEra(this.orderedEmpireIndices[this.requestedOrderedEmpireIndex], -1, false, false, waitBeforeShow);
    }

    public void NextEra(bool reverse, bool waitBeforeShow)
    {
      // Era steps start from the displayed era, and the clamp in PlayEmpireAndEra keeps the result
      // inside the current empire's eras.
      int eraIndex = this.currentEraIndex + (reverse ? -1 : 1);
      this.PlayEmpireAndEra(this.currentEmpireIndex, eraIndex, false, false, waitBeforeShow);
    }

    public void UpdateButtons()
    {
      bool enabled = Presentation.GodMode.Enabled;
      // Outside god mode only the next-empire button is shown, and it disappears at the last
      // empire; the previous-empire button and both era buttons are visible only in god mode.
      this.nextEmpireButton.UITransform.VisibleSelf = enabled || !this.isLastEmpire;
      this.nextEmpireButton.UITransform.InteractiveSelf = !this.isLastEmpire;
      this.previousEmpireButton.UITransform.InteractiveSelf = !this.isFirstEmpire;
      this.nextEraButton.UITransform.InteractiveSelf = !this.isLastEraOfEmpire;
      this.previousEraButton.UITransform.InteractiveSelf = !this.isFirstEraOfEmpire;
      this.previousEmpireButton.UITransform.VisibleSelf = enabled;
      this.nextEraButton.UITransform.VisibleSelf = enabled;
      this.previousEraButton.UITransform.VisibleSelf = enabled;
      Action gameWindowButtons = this.UpdateGameWindowButtons;
      if (gameWindowButtons == null)
        return;
      gameWindowButtons();
    }

    protected override void Load()
    {
      // The buttons and hide animators are loaded before base.Load, and the handlers are attached
      // after it.
      this.nextEmpireButton.LoadIfNecessary();
      this.previousEmpireButton.LoadIfNecessary();
      this.nextEraButton.LoadIfNecessary();
      this.previousEraButton.LoadIfNecessary();
      this.hideEraAnimation.LoadIfNecessary();
      this.hidePlayerAnimation.LoadIfNecessary();
      base.Load();
      this.nextEmpireButton.LeftClick += new Action<IUIButton>(this.NextEmpireButton_LeftClick);
      this.previousEmpireButton.LeftClick += new Action<IUIButton>(this.PreviousEmpireButton_LeftClick);
      this.nextEraButton.LeftClick += new Action<IUIButton>(this.NextEraButton_LeftClick);
      this.previousEraButton.LeftClick += new Action<IUIButton>(this.PreviousEraButton_LeftClick);
      // Built once per Load; Unload sets it to null, so the next Load rebuilds it.
      if (this.animationEvents == null)
        this.animationEvents = new Dictionary<StaticString, Action>()
        {
          {
            EndGameAvatarPresentationPanel.AnimationEventNames.ShowEmpireEnd,
            new Action(this.OnEndShowEmpireAnimation)
          },
          {
            EndGameAvatarPresentationPanel.AnimationEventNames.HideEmpireEnd,
            new Action(this.OnEndHidePlayerAnimation)
          },
          {
            EndGameAvatarPresentationPanel.AnimationEventNames.ShowEraEnd,
            new Action(this.OnEndShowEraAnimation)
          },
          {
            EndGameAvatarPresentationPanel.AnimationEventNames.HideEraEnd,
            new Action(this.OnEndHideEraAnimation)
          }
        };
      if (this.allAnimations == null)
        this.allAnimations = new UIAnimatorComponent[4]
        {
          this.showPlayerAnimation,
          this.hidePlayerAnimation,
          this.showEraAnimation,
          this.hideEraAnimation
        };
      int length = this.allAnimations.Length;
      for (int index = 0; index < length; ++index)
      {
        this.allAnimations[index].LoadIfNecessary();
        // All four animators report their events to AnimationEventTrigger, which dispatches them
        // by name.
        this.allAnimations[index].EventTrigger += new Action<UIAnimatorComponent, StaticString>(this.AnimationEventTrigger);
      }
      // The fame group pushes fame increments to the avatar and reports when its breakdown ends,
      // which drives the automatic advance.
      this.fameGroup.AddFameValue += new Action<FixedPoint, bool>(this.FameGroup_AddFameValue);
      this.fameGroup.OnEndAnimations += new Action(this.FameGroup_OnEndAnimations);
    }

    protected override void Unload()
    {
      // Detaches in the reverse order of Load and relies on the allAnimations array that Load
      // builds.
      this.fameGroup.AddFameValue -= new Action<FixedPoint, bool>(this.FameGroup_AddFameValue);
      this.fameGroup.OnEndAnimations -= new Action(this.FameGroup_OnEndAnimations);
      int length = this.allAnimations.Length;
      for (int index = 0; index < length; ++index)
        this.allAnimations[index].EventTrigger -= new Action<UIAnimatorComponent, StaticString>(this.AnimationEventTrigger);
      this.animationEvents = (Dictionary<StaticString, Action>) null;
      this.allAnimations = (UIAnimatorComponent[]) null;
      this.nextEmpireButton.LeftClick -= new Action<IUIButton>(this.NextEmpireButton_LeftClick);
      this.previousEmpireButton.LeftClick -= new Action<IUIButton>(this.PreviousEmpireButton_LeftClick);
      this.nextEraButton.LeftClick -= new Action<IUIButton>(this.NextEraButton_LeftClick);
      this.previousEraButton.LeftClick -= new Action<IUIButton>(this.PreviousEraButton_LeftClick);
      base.Unload();
    }

    private void ApplyPendingData()
    {
      // Commits the requested empire and era and recomputes the position flags. It is called only
      // on an instant show or from a hide end handler.
      Mercury.Interop.EndGameSnapshot.Data presentationData = Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData;
      this.currentEmpireIndex = this.requestedEmpireIndex;
      if (this.requestedEraIndex == -1)
        this.currentEraIndex = presentationData.StartingEraIndex;
      else
        this.currentEraIndex = this.requestedEraIndex;
      // The player is always the first ordered entry, so first empire means the player's; last
      // empire means the end of the ordered list, not of all empires.
      this.isFirstEmpire = this.currentEmpireIndex == presentationData.PlayerEmpireIndex;
      this.isLastEmpire = this.requestedOrderedEmpireIndex + 1 == this.orderedEmpireIndices.Count;
      this.isFirstEraOfEmpire = this.currentEraIndex == presentationData.StartingEraIndex;
      this.isLastEraOfEmpire = this.currentEraIndex == this.GetLastEraIndexOfEmpire(presentationData, this.currentEmpireIndex);
    }

    private void Refresh(bool hasEmpireChanged)
    {
      // An era's fame runs from its own start to the next era's start, or to the final fame on the
      // last era, and it starts at zero on the first era. For example, a start of 120 and a
      // next-era start of 200 give 80 gained in the era.
      Mercury.Interop.EndGameSnapshot.Data presentationData = Mercury.Interop.Snapshots.EndGameSnapshot.PresentationData;
      ref Mercury.Interop.CivilizationInfo civilizationInfo = ref presentationData.CivilizationInfoPerEmpireIndex[this.currentEmpireIndex];
      FixedPoint fameAtEraStart = this.isFirstEraOfEmpire ? FixedPoint.Zero : civilizationInfo.EraSummariesByEraIndex[this.currentEraIndex].FameScoreAtBeginning;
      FixedPoint fameGainedInEra = (this.isLastEraOfEmpire ? presentationData.FinalFamePerEmpireIndex[this.currentEmpireIndex] : civilizationInfo.EraSummariesByEraIndex[this.currentEraIndex + 1].FameScoreAtBeginning) - fameAtEraStart;
      this.avatarGroup.Bind(presentationData, ref civilizationInfo, this.currentEmpireIndex, this.currentEraIndex);
      // After the previous breakdown the avatar's fame should already equal the era's start; a
      // mismatch is logged and snapped to the correct value at once.
      if (this.avatarGroup.CurrentFame != fameAtEraStart)
      {
        Diagnostics.LogWarning(string.Format("[EndGame] Current displayed fame does not correspond to real fame. Displayed = {0} ; Current = {1}.", (object) this.avatarGroup.CurrentFame, (object) fameAtEraStart));
        this.avatarGroup.RefreshFame(fameAtEraStart, true);
      }
      this.fameGroup.Bind(presentationData, ref civilizationInfo, this.currentEmpireIndex, this.currentEraIndex, fameGainedInEra);
      this.currentCultureGroup.Refresh(ref civilizationInfo, this.currentEraIndex);
      // The timeline's empire data is rebuilt only on an empire change, while the era marker moves
      // on every refresh.
      if (hasEmpireChanged)
        this.timelineGroup.RefreshEmpire(ref civilizationInfo);
      this.timelineGroup.RefreshEra(this.currentEraIndex);
      this.UpdateButtons();
    }

    private void FameGroup_OnEndAnimations() => this.OnEraBreakdownFinished();

    /// <summary>
    /// Adds each increment to the avatar's target fame, so the shown total climbs through the era's
    /// gain.
    /// </summary>
    private void FameGroup_AddFameValue(FixedPoint value, bool instant = false)
    {
      FixedPoint newValue = this.avatarGroup.CurrentFame + value;
      this.avatarGroup.RefreshFame(newValue, instant);
    }

    /// <summary>
    /// The right offset equals the other container's width plus its right margin, for example 200 +
    /// 10 = 210.
    /// </summary>
    private void ButtonsContainer_GlobalPositionOrSizeChange(bool positionChange, bool sizeChange) => this.buttonsContainer.RightAnchor = this.buttonsContainer.RightAnchor.SetOffset(this.endGameButtonsContainer.Width + this.endGameButtonsContainer.RightAnchor.Margin);

    private void NextEmpireButton_LeftClick(IUIButton button)
    {
      // Disabled at once to block repeat clicks; UpdateButtons sets it again when Refresh runs for
      // the next data.
      this.nextEmpireButton.UITransform.InteractiveSelf = false;
      this.NextEmpire(false, false);
    }

    private void PreviousEmpireButton_LeftClick(IUIButton button)
    {
      this.previousEmpireButton.UITransform.InteractiveSelf = false;
      this.NextEmpire(true, false);
    }

    private void NextEraButton_LeftClick(IUIButton button)
    {
      this.nextEraButton.UITransform.InteractiveSelf = false;
      this.NextEra(false, false);
    }

    private void PreviousEraButton_LeftClick(IUIButton button)
    {
      this.previousEraButton.UITransform.InteractiveSelf = false;
      this.NextEra(true, false);
    }

    private void AnimationEventTrigger(
      UIAnimatorComponent animator,
      StaticString eventName)
    {
      // Event names without a handler are ignored.
      if (!this.animationEvents.ContainsKey(eventName))
        return;
      this.animationEvents[eventName]();
    }

    private void OnEraBreakdownFinished()
    {
      // In god mode navigation is manual: nothing advances on its own, and only the last empire
      // reaches OnFlowFinished. Otherwise eras advance within an empire and then the next empire
      // starts, each after pauseDuration.
      if (Presentation.GodMode.Enabled)
      {
        if (!this.isLastEmpire)
          return;
        this.OnFlowFinished();
      }
      else if (this.isLastEraOfEmpire)
      {
        if (this.isLastEmpire)
          this.OnFlowFinished();
        else
          this.NextEmpire(false, true);
      }
      else
        this.NextEra(false, true);
    }

    private void OnFlowFinished()
    {
    }

    private void OnEndHideEraAnimation()
    {
      // While hiding, the end of the era hide does nothing, and the end of the player hide
      // completes the hide.
      if (this.isHiding)
        return;
      this.fameGroup.ResetAnimations(false, true);
      this.fameGroup.StopEraFx();
      // When the empire changed, OnEndHidePlayerAnimation applies the data instead, once the
      // player hide ends.
      if (this.requestedEmpireIndex == -1 || this.requestedEmpireIndex != this.currentEmpireIndex)
        return;
      this.ApplyPendingData();
      this.Refresh(false);
      this.showEraAnimation.Play();
    }

    private void OnEndHidePlayerAnimation()
    {
      if (this.isHiding)
      {
        // Completes the hide: the panel is hidden, and the callback runs once and is then cleared.
        this.UITransform.VisibleSelf = false;
        Action hideEndedCallback = this.hideEnded;
        if (hideEndedCallback != null)
          hideEndedCallback();
        this.hideEnded = (Action) null;
      }
      else
      {
        // For a new empire, everything is applied and refreshed before the avatar show plays; the
        // end of that show starts the era show.
        this.ApplyPendingData();
        this.Refresh(true);
        this.showPlayerAnimation.Play();
      }
    }

    /// <summary>
    /// The end of the player show starts the era show, and the end of the era show starts the fame
    /// breakdown.
    /// </summary>
    private void OnEndShowEmpireAnimation() => this.showEraAnimation.Play();

    private void OnEndShowEraAnimation() => this.fameGroup.PlayAnimations();

    /// <summary>
    /// Pauses every animator, then rewinds each show and hide pair with opposite flags: the player
    /// pair is keyed by showEmpireData, and the era pair and the fame group by showEraData.
    /// </summary>
    private void ResetAllAnimations(bool showEmpireData, bool showEraData = false)
    {
      int length = this.allAnimations.Length;
      for (int index = 0; index < length; ++index)
        this.allAnimations[index].Pause();
      this.showPlayerAnimation.ResetToBeginning(!showEmpireData);
      this.hidePlayerAnimation.ResetToBeginning(showEmpireData);
      this.showEraAnimation.ResetToBeginning(!showEraData);
      this.hideEraAnimation.ResetToBeginning(showEraData);
      this.fameGroup.ResetAnimations(showEraData, true);
    }

    private int GetLastEraIndexOfEmpire(
      Mercury.Interop.EndGameSnapshot.Data endGameData,
      int empireIndex)
    {
      // Scans from the ending era back to the starting era and returns the latest era that has a
      // faction name; with start 1, end 5 and names through era 3, it returns 3. If no era has a
      // name, it logs an error and returns 0.
      for (int index = endGameData.EndingEraIndex; index >= endGameData.StartingEraIndex; --index)
      {
        if (!StaticString.IsNullOrEmpty(endGameData.CivilizationInfoPerEmpireIndex[empireIndex].EraSummariesByEraIndex[index].FactionDefinitionName))
          return index;
      }
      Diagnostics.LogError(string.Format("[EndGameWindow] No valid era was found for empire {0}.", (object) empireIndex));
      return 0;
    }

    /// <summary>
    /// Player first, then the top three ranked rivals; if the player is among them, rank index
    /// 3 is added, keeping at most four entries.
    /// </summary>
    private void FillOrderedEmpireList(Mercury.Interop.EndGameSnapshot.Data endGameData)
    {
      // With player 5 and ranking [2,5,7,1,...], the result is [5,2,7,1]; with ranking [2,7,1,5],
      // it is [5,2,7,1] as well.
      this.orderedEmpireIndices.Clear();
      this.orderedEmpireIndices.Add(endGameData.PlayerEmpireIndex);
      int length = endGameData.RankedEmpireIndexes.Length;
      bool isPlayerInTopThree = false;
      int topCount = Mathf.Min(length, 3);
      for (int index = 0; index < topCount; ++index)
      {
        int rankedEmpireIndex = endGameData.RankedEmpireIndexes[index];
        if (rankedEmpireIndex == endGameData.PlayerEmpireIndex)
          isPlayerInTopThree = true;
        else
          this.orderedEmpireIndices.Add(rankedEmpireIndex);
      }
      // Needs more than three ranked empires before index 3 is read.
      if (!isPlayerInTopThree || 3 >= length)
        return;
      this.orderedEmpireIndices.Add(endGameData.RankedEmpireIndexes[3]);
    }

    /// <summary>
    /// Delays the given animator by pauseDuration and drops the play if Hide was called in the
    /// meantime.
    /// </summary>
    private IEnumerator WaitAndStartAnimation(UIAnimatorComponent animator)
    {
      yield return (object) Cyrotor.Coroutine.DoWaitForSeconds(this.pauseDuration);
      if (this.isHiding)
        yield break;
      animator.Play();
    }

    /// <summary>
    /// Event names emitted by the animators and matched in AnimationEventTrigger.
    /// </summary>
    private static class AnimationEventNames
    {
      public static readonly StaticString ShowEmpireEnd = new StaticString("ShowPlayer_End");
      public static readonly StaticString HideEmpireEnd = new StaticString("HidePlayer_End");
      public static readonly StaticString ShowEraEnd = new StaticString("ShowEra_End");
      public static readonly StaticString HideEraEnd = new StaticString("HideEra_End");
    }
  }
}
