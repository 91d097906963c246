/*
 * Shows a map pin for religious influence over one territory, reading data from the religion
 * cursor snapshot on top of the shared belief-pin behaviour. Pictos and colours for an owner
 * belief come from religion lookups keyed by belief index. Refresh fills the bubble's
 * followers-count and conversion sections, and shows the bubble only when one of them has content
 * and no territory is selected. The tooltip is built from the influencer, owner and contestant
 * indices of the bound info. Toggling the pin selects or clears its territory on the current
 * religion cursor.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrotor;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
  public class ReligionInfluencePin : BeliefInfluencePin
  {
    [SerializeField]
    private ReligionInfluencePin_Bubble bubble;

    /// <summary>
    /// The cast hands the base class the same cursor snapshot that Refresh and RefreshTooltip read
    /// directly, so both sides work on one data set.
    /// </summary>
    public override BaseBeliefSnapshotData BeliefSnapshotData => (BaseBeliefSnapshotData) Snapshots.ReligionCursorSnapshot.PresentationData;

    public override UITexture GetOwnerPicto(int beliefIndex) => Utils.GameUtils.Religion.FindPicto(beliefIndex);

    /// <summary>
    /// Owner and sector colours use the same lookup and differ only in the colour passed as the
    /// second argument.
    /// </summary>
    public override Color GetOwnerColor(int beliefIndex) => Utils.GameUtils.Religion.FindColor(beliefIndex, this.OwnerColor);

    public override Color GetSectorColor(int beliefIndex) => Utils.GameUtils.Religion.FindColor(beliefIndex, this.SectorColor);

    /// <summary>
    /// Bind and Unbind only forward to the base class, so this pin keeps no binding state of its
    /// own.
    /// </summary>
    public override void Bind(TerritoryBeliefInfo presentationInfo) => base.Bind(presentationInfo);

    public override void Unbind() => base.Unbind();

    protected override void Refresh()
    {
      base.Refresh();
      // The pin's PresentationInfoIndex is used as a territory index in both the game snapshot and
      // the cursor snapshot, so the two refs describe the same territory.
      ref TerritoryInfo territory = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[this.PresentationInfoIndex];
      ref TerritoryBeliefInfo presentationInfo = ref Snapshots.ReligionCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[this.PresentationInfoIndex];
      // Any selected territory gives an index of zero or more, and that hides the bubble on every
      // pin, not only on the selected one.
      bool isLocallySelected = Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex >= 0;
      bool visible = false;
      // The non-short-circuit |= makes both bubble sections refresh every time; for example,
      // followers hidden and a contestant present gives true, and a selection then turns it back
      // to false.
      visible |= this.bubble.RefreshFollowersCount(ref territory);
      visible |= this.bubble.RefreshContestant(ref presentationInfo);
      visible &= !isLocallySelected;
      // The second argument is true whenever the pin itself is not in the Visible state.
      this.bubble.UpdateVisibility(visible, this.Visibility != UIAbstractShowable.VisibilityState.Visible);
    }

    protected override void RefreshTooltip(UITooltip tooltip)
    {
      // The builder is shared through Utils, so it is cleared first to drop text left by earlier
      // users.
      StringBuilder description = Utils.GameUtils.StringBuilder;
      description.Clear();
      int influencerBeliefIndex = PresentationInfo.InfluencerBeliefIndex;
      int ownerBeliefIndex = PresentationInfo.OwnerBeliefIndex;
      int contestantBeliefIndex = PresentationInfo.ContestantBeliefIndex;
      ref ArrayWithFrame<TenetInfo> tenetInfos = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
      int beliefCount = Snapshots.ReligionCursorSnapshot.PresentationData.BeliefCount;
      if (influencerBeliefIndex >= 0)
      {
        ref ReligionInfo influencerReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[influencerBeliefIndex];
        // Relative influences are stored flat, territory by territory: with 4 beliefs, territory 2
        // and belief 1 read slot 4*2+1 = 9.
        int influencerIndex = beliefCount * PresentationInfoIndex + influencerBeliefIndex;
        string influencerName = Utils.TextUtils.ColorizeText(influencerReligionInfo.Name.ToString(), Utils.GameUtils.Religion.FindColor(ref influencerReligionInfo, ref tenetInfos));
        FixedPoint influencerInfluence = Snapshots.ReligionCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[influencerIndex];
        // There are three influencer cases: no owner, the influencer is the owner, or a different
        // owner whose influence is compared.
        if (ownerBeliefIndex < 0)
        {
          description.AppendInNewLine(Utils.TextUtils.Localize("%ReligionInfluencePinNoOwnerDescription", influencerName, influencerInfluence.Format(0, true), false, false), "\n");
        }
        else
        {
          if (influencerBeliefIndex == ownerBeliefIndex)
          {
            description.AppendInNewLine(Utils.TextUtils.Localize("%ReligionInfluencePinOwnerIsInfluencerDescription", influencerName, influencerInfluence.Format(0, true), false, false), "\n");
          }
          else
          {
            ref ReligionInfo ownerReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[ownerBeliefIndex];
            int ownerIndex = beliefCount * PresentationInfoIndex + ownerBeliefIndex;
            string ownerName = Utils.TextUtils.ColorizeText(ownerReligionInfo.Name.ToString(), Utils.GameUtils.Religion.FindColor(ref ownerReligionInfo, ref tenetInfos));
            FixedPoint ownerInfluence = Snapshots.ReligionCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[ownerIndex];
            // The comparison is strict, so equal influences choose the strong-owner message.
            description.AppendInNewLine(Utils.TextUtils.Localize(influencerInfluence > ownerInfluence ? "%ReligionInfluencePinStrongInfluencerDescription" : "%ReligionInfluencePinStrongOwnerDescription", influencerName, influencerInfluence.Format(0, true), ownerName, ownerInfluence.Format(0, true), false, false, false, false), "\n");
          }
        }
      }
      // The contestant line is added on its own, whether or not an influencer line was written
      // above it.
      if (contestantBeliefIndex >= 0)
      {
        ref ReligionInfo contestantReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[contestantBeliefIndex];
        string colorizedName = Utils.TextUtils.ColorizeText(contestantReligionInfo.Name.ToString(), Utils.GameUtils.Religion.FindColor(ref contestantReligionInfo, ref tenetInfos));
        string stringValue = Utils.FormatUtils.FormatDuration((int) this.PresentationInfo.NumberOfTurnBeforeConversion, true);
        // The two-slot parameter array comes from a shared cache sorted by length, so both slots
        // are overwritten on each call before use.
        LocalizedStringParameter[] localizationParametersByLength = Utils.TextUtils.LocalizationParametersByLength[2];
        localizationParametersByLength[0] = new LocalizedStringParameter()
        {
          StringValue = colorizedName
        };
        localizationParametersByLength[1] = new LocalizedStringParameter()
        {
          StringValue = stringValue
        };
        Helpers.TextUtils.SetParametersAsVariableFormat(ref localizationParametersByLength);
        // The English sentence, with the same two values interpolated, is passed along with the
        // key and the parameter array.
        description.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%ReligionInfluencePinConversionDescription", $"{colorizedName} has recently became the most influential in this Territory. The conversion of its population will be completed in {stringValue}", localizationParametersByLength), "\n");
      }
      // The instruction line is always added last, so the tooltip never ends up empty even without
      // influencer or contestant.
      description.AppendInNewLine(Utils.TextUtils.Localize("%ReligionInfluencePinInstruction"), "\n");
      tooltip.Message = description.ToString();
    }

    /// <summary>
    /// Switching on selects this pin's territory index; switching off passes -1, which Refresh
    /// reads as no selection.
    /// </summary>
    protected override void OnSwitched(bool state) => (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as ReligionCursor).SetSelectedTerritoryIndex(state?this.PresentationInfoIndex: -1);
  }
}
