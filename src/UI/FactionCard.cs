/*
 * Draws one faction choice card: artwork, name, quote, gameplay orientation, and an overlay that
 * shows whether and why the faction is locked. Bind fills the card from a NextFactionInfo and a
 * FactionDefinition, and Refresh updates only the status. Highlight, reduced (folded) and
 * confirmation states are kept in fields and pushed to style tags, the extend animation and
 * tutorial stamp tags. A click does not change these states itself: it raises
 * CardHighlightRequested or CardReductionStateChangeRequested, and the listener is expected to
 * call SetHighlighted or SetReduced back.
 */
using System;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using PresentationUtils = Cyrotor.Mercury.UI.Helpers.PresentationUtils;

namespace Cyrotor.Mercury.UI
{
  public class FactionCard : UIComponent
  {
    [SerializeField]
    private UIImage artwork;
    [SerializeField]
    private UIMaterialModifier rootMaterialModifier;
    [Header("Overlays")]
    [SerializeField]
    private UITransform lockedOverlay;
    [SerializeField]
    private UIAbstractImage lockedOverlayImage;
    /// <summary>
    /// Overlay tint used when the faction is locked by era stars only.
    /// </summary>
    [SerializeField]
    private Color lockedOverlayImageLocked = new Color(0.0f, 0.0f, 0.0f, 0.3f);
    /// <summary>
    /// Overlay tint used when another empire has already picked the faction.
    /// </summary>
    [SerializeField]
    private Color lockedOverlayImageLockedBy = new Color(0.09411765f, 0.09803922f, 0.23921569f, 0.5f);
    [SerializeField]
    private UILabel lockedLabel;
    [SerializeField]
    private UITransform lockedPatch;
    [SerializeField]
    private UITransform lockedByPatch;
    [SerializeField]
    private UIRoundImage lockedByPatchBackground;
    [SerializeField]
    private UIImage lockedByPatchPicto;
    [SerializeField]
    private UITooltip lockedByPatchTooltip;
    [SerializeField]
    private UITransform transcendanceGroup;
    [Header("Gameplay Orientation")]
    [SerializeField]
    private UITransform gameplayOrientationGroup;
    [SerializeField]
    private UIImage gameplayOrientationPicto;
    [SerializeField]
    private UITooltip gameplayOrientationTooltip;
    [Header("Labels")]
    [SerializeField]
    private UILabel[] factionNameLabels;
    [SerializeField]
    private UILabel quoteLabel;
    [Header("Fold Button")]
    [SerializeField]
    private UILabel foldButtonLabel;
    [Header("Interactivity")]
    [SerializeField]
    private UIButton cardButton;
    [SerializeField]
    private UIAnimatorComponent extendAnimationComponent;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListener;
    /// <summary>
    /// A single instance is refilled on every Bind and passed to the orientation tooltip, rather
    /// than a new one being created each time.
    /// </summary>
    private AffinityTooltipTarget affinityTooltipTarget = new AffinityTooltipTarget();
    private bool isReduced;
    private bool isHighlighted;
    private bool isInConfirmationState;

    /// <summary>
    /// Raised when a card that is not highlighted is clicked, asking the owner to highlight it.
    /// </summary>
    public event Action<FactionCard> CardHighlightRequested;

    /// <summary>
    /// Raised when a highlighted card is clicked, with the reduced state the card should switch to
    /// (the opposite of its current one).
    /// </summary>
    public event Action<FactionCard, bool> CardReductionStateChangeRequested;

    public Cyrotor.Mercury.Interop.NextFactionInfo NextFactionInfo { get; private set; }

    public Cyrotor.Mercury.Data.Simulation.FactionDefinition FactionDefinition { get; private set; }

    public bool IsReduced => this.isReduced;

    public bool IsHighlighed => this.isHighlighted;

    public void Bind(ref NextFactionInfo nextFactionInfo, Cyrotor.Mercury.Data.Simulation.FactionDefinition factionDefinition)
    {
      this.NextFactionInfo = nextFactionInfo;
      this.FactionDefinition = factionDefinition;
      // The transcendance group shows only on the card of the faction the current empire already
      // has.
      this.transcendanceGroup.VisibleSelf = this.FactionDefinition.Name == Utils.GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName;
      FactionUIMapper factionUIMapper = Utils.DataUtils.GetUIMapper<FactionUIMapper>(this.FactionDefinition.Name);
      string factionName = string.Empty;
      string quote = string.Empty;
      UITexture texture = UITexture.None;
      // Without a UI mapper, the card logs a warning and shows the definition name in magenta,
      // with no quote and no artwork.
      if ((UnityEngine.Object) factionUIMapper == (UnityEngine.Object) null)
      {
        Diagnostics.LogWarning("Missing FactionUIMapper '{0}'", new object[1]
        {
          (object) factionDefinition.Name
        });
        factionName = Utils.TextUtils.ColorizeText(factionDefinition.Name.ToString(), Color.magenta);
      }
      else
      {
        factionName = Utils.TextUtils.Localize(factionUIMapper.Title);
        quote = Utils.TextUtils.Localize("%QuoteFormat", factionUIMapper.Quote);
        texture = factionUIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.FactionCard);
      }
      // The same name is written to every label in factionNameLabels; a null array writes nothing.
      int length = this.factionNameLabels != null ? this.factionNameLabels.Length : 0;
      for (int factionNameLabelIndex = 0; factionNameLabelIndex < length; ++factionNameLabelIndex)
        this.factionNameLabels[factionNameLabelIndex].Text = factionName;
      this.artwork.Texture = texture;
      this.quoteLabel.Text = quote;
      Cyrotor.Mercury.Data.Simulation.GameplayOrientation orientation = factionDefinition.GameplayOrientation;
      AffinityUIMapper uiMapper;
      // Orientations with no affinity UI mapper hide the whole orientation group, including its
      // tooltip.
      if (Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper<AffinityUIMapper>((Enum) orientation, out uiMapper))
      {
        this.gameplayOrientationPicto.Texture = uiMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);
        this.affinityTooltipTarget.Description = uiMapper.Description;
        // This card has no era star context, so the tooltip gets an empty EraStarInfo.
        this.affinityTooltipTarget.EraStarInfo = new EraStarInfo?();
        this.affinityTooltipTarget.GameplayOrientation = orientation;
        this.affinityTooltipTarget.Title = uiMapper.Title;
        this.affinityTooltipTarget.SimulationEventEffects = Utils.GameUtils.GetFirstFactionAffinityDefinition(factionDefinition)?.SimulationEventEffects;
        this.gameplayOrientationTooltip.Bind(Cyrotor.Mercury.UI.Helpers.TooltipUtils.Affinity, (object) this.affinityTooltipTarget);
        this.gameplayOrientationGroup.VisibleSelf = true;
      }
      else
        this.gameplayOrientationGroup.VisibleSelf = false;
      // Every new binding starts unhighlighted and applies its look instantly, with no tween from
      // the previous faction.
      this.isHighlighted = false;
      this.InternalRefresh(true);
    }

    public void Unbind()
    {
      this.gameplayOrientationTooltip.Unbind(true);
      // Clears the stored info and definition; the highlight, reduced and confirmation flags keep
      // their values until they are set again.
      this.NextFactionInfo = new NextFactionInfo();
      this.FactionDefinition = (Cyrotor.Mercury.Data.Simulation.FactionDefinition) null;
    }

    public void Refresh(ref NextFactionInfo nextFactionInfo)
    {
      this.NextFactionInfo = nextFactionInfo;
      this.InternalRefresh(false);
    }

    /// <summary>
    /// With instant false, a call with the current state is ignored. With instant true, the state
    /// is always applied again and the animation jumps straight to its end.
    /// </summary>
    public void SetReduced(bool isReduced, bool instant = false)
    {
      if (!instant && this.isReduced == isReduced)
        return;
      this.isReduced = isReduced;
      // The fold label offers the action the next click would take: more details while reduced,
      // less details while extended.
      if (isReduced)
        this.foldButtonLabel.Text = "%FactionCardMoreDetails";
      else
        this.foldButtonLabel.Text = "%FactionCardLessDetails";
      bool isLockedByOther = false;
      // The DependentOnFoundingCity flag is masked out, so on its own it neither locks the card
      // nor affects the lock checks.
      FactionStatus factionStatus = this.NextFactionInfo.Status & ~FactionStatus.DependentOnFoundingCity;
      if (factionStatus != 0)
        isLockedByOther = (factionStatus & FactionStatus.LockedPicked) != 0;
      this.RefreshStampTags(isLockedByOther);
      if (instant)
      {
        this.extendAnimationComponent.Pause();
        // Ratio 0 is the reduced pose and ratio 1 the extended pose.
        this.extendAnimationComponent.ResetAtRatio(!isReduced ? 1f : 0.0f, true);
      }
      else
      {
        // Reducing plays the extend animation backwards, and extending plays it forwards.
        this.extendAnimationComponent.IsReversed = isReduced;
        this.extendAnimationComponent.Play();
      }
    }

    public void SetHighlighted(bool value, bool instant = false)
    {
      // An unchanged value returns at once, so instant has no effect in that case.
      if (this.isHighlighted == value)
        return;
      this.isHighlighted = value;
      this.InternalRefresh(instant);
    }

    public void SetConfirmationState(bool needsConfirmation, bool instant)
    {
      // Entering confirmation folds the card and removes its highlight; leaving it highlights the
      // card again. The flag is set first, so the InternalRefresh run by SetHighlighted already
      // sees the new state.
      if (this.isInConfirmationState == needsConfirmation)
        return;
      this.isInConfirmationState = needsConfirmation;
      if (needsConfirmation)
      {
        this.SetReduced(true, instant);
        this.SetHighlighted(false, instant);
      }
      else
        this.SetHighlighted(true, instant);
    }

    public void ResetButtonInteractivityState()
    {
      this.cardButton.ResetState();
    }

    protected override void Load()
    {
      // The button is loaded before the base Load, and then the handlers are subscribed to it.
      this.cardButton.LoadIfNecessary();
      base.Load();
      this.cardButton.LeftClick += new Action<IUIButton>(this.CardButton_LeftClick);
      this.gameplayOrientationTooltip.Hover += new Action<UITooltip, bool>(this.GameplayOrientationTooltip_Hover);
      this.styleTagsListener.Reload();
    }

    protected override void Unload()
    {
      // The handlers are removed here, matching the subscriptions made in Load.
      base.Unload();
      this.styleTagsListener.Unload();
      this.gameplayOrientationTooltip.Hover -= new Action<UITooltip, bool>(this.GameplayOrientationTooltip_Hover);
      this.cardButton.LeftClick -= new Action<IUIButton>(this.CardButton_LeftClick);
    }

    protected override void OnValidate()
    {
      base.OnValidate();
      // When inspector values change while the card is loaded, the style listener is reloaded so
      // the changes show.
      if (!this.Loaded)
        return;
      this.styleTagsListener.Reload();
    }

    private void InternalRefresh(bool instant)
    {
      // Applies the highlight and status to the card. The material modifier stays on while the
      // card is in confirmation even if it is not highlighted.
      FactionStatus factionStatus = this.NextFactionInfo.Status & ~FactionStatus.DependentOnFoundingCity;
      this.rootMaterialModifier.enabled = this.isHighlighted || this.isInConfirmationState;
      // Tags are cleared and then built again from the current state, so tags from a previous
      // status do not remain.
      this.styleTagsListener.ClearTags(false, false);
      if (factionStatus != 0)
        this.styleTagsListener.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
      if (this.isHighlighted)
        this.styleTagsListener.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, false);
      this.styleTagsListener.ApplyTags(instant);
      bool isLockedByOther = false;
      if (factionStatus != 0)
      {
        bool isLockedByEraStars = (factionStatus & FactionStatus.DependentOnEraStars) != 0;
        isLockedByOther = (factionStatus & FactionStatus.LockedPicked) != 0;
        // The era-stars patch shows only when no other empire holds the faction; a pick by another
        // empire takes priority and shows its own patch.
        this.lockedPatch.VisibleSelf = isLockedByEraStars & !isLockedByOther;
        this.lockedByPatch.VisibleSelf = isLockedByOther;
        if (isLockedByOther)
        {
          // Color, icon and name come from the locking empire's index, so the patch shows which
          // empire took the faction.
          this.lockedByPatchBackground.Color = Utils.GameUtils.GetEmpireColor(this.NextFactionInfo.LockingEmpireIndex, EmpireColor.MainColor);
          this.lockedByPatchPicto.Texture = Utils.GameUtils.GetEmpireIcon(this.NextFactionInfo.LockingEmpireIndex);
          this.lockedByPatchTooltip.Message = Utils.TextUtils.Localize("%CultureLockedByOtherDescription", Utils.GameUtils.GetEmpireName(this.NextFactionInfo.LockingEmpireIndex, EmpireColor.SecondaryColor));
          this.lockedLabel.Text = Utils.TextUtils.Localize("%CultureLockedByOtherTitle", Utils.GameUtils.GetEmpireName(this.NextFactionInfo.LockingEmpireIndex, EmpireColor.None));
          this.lockedOverlayImage.Color = this.lockedOverlayImageLockedBy;
        }
        else if (isLockedByEraStars)
        {
          this.lockedLabel.Text = "%CultureLockedByEraStarsTitle";
          this.lockedOverlayImage.Color = this.lockedOverlayImageLocked;
        }
        else
          this.lockedLabel.Text = string.Empty;
        this.lockedOverlay.VisibleSelf = true;
      }
      else
        this.lockedOverlay.VisibleSelf = false;
      this.RefreshStampTags(isLockedByOther);
    }

    /// <summary>
    /// Each stamp is changed only when loaded. The card stamp gets the tutorial enabled tag while
    /// highlighted, the expanded tag while not reduced, and exactly one of the culture free or
    /// not-free tags. The orientation group stamp gets only the enabled tag.
    /// </summary>
    private void RefreshStampTags(bool isLockedByOther)
    {
      if (this.Stamp.IsLoaded)
      {
        this.Stamp.ClearTags();
        if (this.isHighlighted)
          this.Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
        if (!this.IsReduced)
          this.Stamp.AddTag(HelpLayerTags.ExpandedFactionCardTag);
        this.Stamp.AddTag(isLockedByOther ? HelpLayerTags.CultureNotFreeTag : HelpLayerTags.CultureFreeTag);
      }
      ref UIStamp stamp = ref this.gameplayOrientationGroup.Stamp;
      if (!stamp.IsLoaded)
        return;
      stamp.ClearTags();
      if (this.isHighlighted)
        stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
    }

    private void CardButton_LeftClick(IUIButton source)
    {
      // The card does not change its own state here; the owner decides through the raised event.
      if (this.isHighlighted)
      {
        Action<FactionCard, bool> reductionStateChangeRequested = this.CardReductionStateChangeRequested;
        if (reductionStateChangeRequested != null)
          reductionStateChangeRequested(this, !this.isReduced);
      }
      else
      {
        Action<FactionCard> highlightRequested = this.CardHighlightRequested;
        if (highlightRequested != null)
          highlightRequested(this);
      }
      // The tutorial controller is told about the click, and then the stamp tags are refreshed
      // from the lock-by-other flag in the current status.
      Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
      FactionStatus status = this.NextFactionInfo.Status;
      this.RefreshStampTags((status & FactionStatus.LockedPicked) != 0);
    }

    private void GameplayOrientationTooltip_Hover(UITooltip source, bool value)
    {
      // Only tooltips whose stamp is loaded are reported to the tutorial controller.
      ref UIStamp stamp = ref source.UITransform.Stamp;
      if (!stamp.IsLoaded)
        return;
      Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref stamp);
    }

    private class TooltipTarget : ITitleProvider, IDescriptionProvider
    {
      public string Title { get; set; }

      public string Description { get; set; }
    }
  }
}
