/*
 * Shows one era star on the prehistory era screen: its title, unlock state, medal picture, score
 * against the next threshold, description, reward and effects. Bind records the star's definition
 * name and sets the title once, then calls Refresh, which can be called again with newer
 * EraStarInfo to update everything else. Load creates the medal effects that RefreshFxs later
 * drives, and Unload drops them. Unbind hides the item and clears the name.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics.Mesh;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Behaviours.Tweeners;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class EmpireScreen_PrehistoryEraStarItem : UIComponent, IEraStarItem
  {
    [Header("Left")]
    [SerializeField]
    private UIImage star;
    [SerializeField]
    private UIFxRenderer starFx;
    [SerializeField]
    private UITransform eraMedal;
    [SerializeField]
    private UIImage eraMedalPicto;
    [SerializeField]
    private UILabel rewardTitle;
    [SerializeField]
    private UILabel reward;
    [Header("Right")]
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UILabel score;
    /// <summary>
    /// Lower bound on the item's height, applied after the description has been laid out.
    /// </summary>
    [SerializeField]
    private float minimalHeight = 156f;
    [Header("Fx")]
    [SerializeField]
    [DatatableElementReference(typeof (UIFxDefinition))]
    private DatatableElementReference[] eraMedalFxReferences;
    /// <summary>
    /// Kept so callers can read, through EraStarDefinitionName, which star this item currently
    /// shows; it is empty while unbound.
    /// </summary>
    private StaticString eraStarDefinitionName = StaticString.Empty;
    private UIFxContinuousData[] allEraMedalFxs;
    /// <summary>
    /// Tracks whether starFx is playing, so FXUtils.StartOrStopFX can act only when the wanted
    /// state changes.
    /// </summary>
    private bool isPlayingStarFx;

    public StaticString EraStarDefinitionName => this.eraStarDefinitionName;

    public void Bind(ref EraStarInfo eraStarInfo)
    {
      this.eraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
      UIMapper mapper = Utils.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
      // A missing UI mapper shows the raw definition name as error text instead of leaving the
      // title empty.
      this.title.Text = mapper?.Title ?? Utils.TextUtils.ErrorText(eraStarInfo.EraStarDefinitionName.ToString());
      this.Refresh(ref eraStarInfo);
      this.UITransform.VisibleSelf = true;
    }

    public void Refresh(ref EraStarInfo eraStarInfo)
    {
      UIMapper mapper = Utils.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
      // The unlocked style tag applies from level 1 up; passing null at level 0 leaves no extra
      // tag.
      this.star.StyleController.SetAdditionalTags(eraStarInfo.Level > 0 ? Utils.GameUtils.EraStars.EraStarUnlockedTag : (StaticString) null, false);
      this.eraMedalPicto.Texture = Utils.GameUtils.EraStars.FindPicto(mapper, eraStarInfo.Level);
      // The picture is disabled whenever no texture was found for this level, so no empty image is
      // drawn.
      this.eraMedalPicto.enabled = this.eraMedalPicto.TextureRef.IsDefined;
      FixedPoint score = eraStarInfo.Score;
      FixedPoint scoreThreshold = Utils.GameUtils.EraStars.FindNextThreshold(ref eraStarInfo);
      this.score.Text = Utils.FormatUtils.FormatRatio(score, scoreThreshold);
      // The string builder is shared, so it is cleared before the description is written into it.
      Utils.GameUtils.StringBuilder.Clear();
      Utils.GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, Utils.GameUtils.StringBuilder);
      this.description.Text = Utils.GameUtils.StringBuilder.ToString();
      bool isLastLevelReached = Utils.GameUtils.EraStars.IsCompleted(ref eraStarInfo);
      this.rewardTitle.UITransform.VisibleSelf = !isLastLevelReached;
      // A completed star shows the completed text and hides the reward title; otherwise the reward
      // amount is followed by a non-breaking space and the fame color tag, so the amount and the
      // tag stay on one line.
      this.reward.Text = isLastLevelReached ? Utils.TextUtils.Localize("%FameRewardDescriptionCompleted") : string.Format("{0}{1}[fameColored]", (object) eraStarInfo.CurrentRewardWithFameBonus.Format(), (object) '\u00A0');
      this.RefreshFxs(ref eraStarInfo);
      // The height grows to fit the description's bottom edge (its Y plus its text height with
      // margins) but never drops below minimalHeight.
      this.UITransform.Height = Mathf.Max(this.description.TextHeightWithMargins + this.description.UITransform.Y, this.minimalHeight);
    }

    public void Unbind()
    {
      this.UITransform.VisibleSelf = false;
      this.eraStarDefinitionName = StaticString.Empty;
    }

    protected override void Load()
    {
      // The medal picture is loaded before the base Load runs.
      this.eraMedalPicto.LoadIfNecessary();
      base.Load();
      Mercury.UI.Helpers.PresentationUtils.EraStars.SetupEraMedalFxs(this.eraMedal.transform, 3, ref this.allEraMedalFxs, this.eraMedalFxReferences);
    }

    protected override void Unload()
    {
      this.allEraMedalFxs = (UIFxContinuousData[]) null;
      base.Unload();
    }

    private void RefreshFxs(ref EraStarInfo eraStarInfo)
    {
      // Level counts from 1, so the unlock turn of the current level is at Level - 1; for example,
      // level 2 reads UnlockTurn[1].
      int index = eraStarInfo.Level - 1;
      // The Level > 0 test runs first, so UnlockTurn is never read at index -1. The star effect
      // plays only when the current level was unlocked on the current turn.
      FXUtils.StartOrStopFX(this.starFx, eraStarInfo.Level > 0 && eraStarInfo.UnlockTurn[index] == Snapshots.GameSnapshot.PresentationData.CurrentTurn, ref this.isPlayingStarFx);
      Mercury.UI.Helpers.PresentationUtils.EraStars.RefreshEraMedalFx(eraStarInfo.Level, eraStarInfo.UnlockTurn, ref this.allEraMedalFxs);
    }
  }
}
