/*
 * Builds and fills one legacy-trait row per era of the civilization shown on the empire screen.
 * OnPresentationStarted must run first: it reserves the row instances, hides the surplus ones,
 * marks eras outside the civilization's start–end span invalid, and records each row in
 * allLegacyTraitItemsPerEraIndex by era index. Bind then walks that span and shows each reached
 * era's first non-hidden legacy trait, with later eras shown as future. OnPresentationShuttingDown
 * hides the recorded rows and drops the array, so Bind and Unbind are only valid between the two
 * presentation calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
  public class EmpireScreen_LegacyTraits : EmpireScreen_CulturePanelSection
  {
    [SerializeField]
    private UITable1D legacyTraitItemsTable = (UITable1D) null;
    [SerializeField]
    private EmpireScreen_LegacyTraitItem legacyTraitItemSample = (EmpireScreen_LegacyTraitItem) null;
    /// <summary>
    /// Filled by OnPresentationStarted so that index i holds the row for era i; Bind and Unbind
    /// index it directly by era.
    /// </summary>
    private EmpireScreen_LegacyTraitItem[] allLegacyTraitItemsPerEraIndex = (EmpireScreen_LegacyTraitItem[]) null;

    public override IEnumerator OnPresentationStarted()
    {
      // The era count sets how many rows are needed, so rows and era summaries line up by index.
      int eraCount = Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesLength;
      // The reservation is yielded so the child instances exist before GetComponentsInChildren
      // collects them below.
      yield return (object) this.legacyTraitItemsTable.UITransform.DoReserveChildren(eraCount, this.legacyTraitItemSample.transform, "Item");
      Array.Resize<EmpireScreen_LegacyTraitItem>(ref this.allLegacyTraitItemsPerEraIndex, eraCount);
      // The indexing loop below assumes this returns at least eraCount rows, in era order.
      EmpireScreen_LegacyTraitItem[] legacyTraitItems = this.legacyTraitItemsTable.GetComponentsInChildren<EmpireScreen_LegacyTraitItem>();
      int eraIndex = 0;
      // A negative starting era is clamped to 0, so the invalid check treats every era below 0 as
      // out of range.
      int startEraIndex = Mathf.Max(Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex, 0);
      int endEraIndex = Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex;
      while (eraIndex < eraCount)
      {
        EmpireScreen_LegacyTraitItem traitItem = legacyTraitItems[eraIndex];
        traitItem.UITransform.VisibleSelf = true;
        // The two flags mark the first and last row, for example eraCount 4 gives (0, true, false)
        // and (3, false, true).
        traitItem.SetEra(eraIndex, eraIndex == 0, eraIndex == eraCount - 1);
        // Eras the civilization never covered are marked invalid here; Bind only rebinds the
        // start–end span, so these stay invalid.
        if (eraIndex < startEraIndex || eraIndex > endEraIndex)
          traitItem.BindAsInvalid();
        this.allLegacyTraitItemsPerEraIndex[eraIndex] = traitItem;
        ++eraIndex;
      }
      // eraIndex now equals eraCount, so this loop continues from there and hides only the extra
      // instances.
      int instanceCount = legacyTraitItems.Length;
      while (eraIndex < instanceCount)
      {
        legacyTraitItems[eraIndex].UITransform.VisibleSelf = false;
        ++eraIndex;
      }
    }

    public override void OnPresentationShuttingDown()
    {
      // A null array gives a count of 0, so shutting down without a prior start does nothing.
      int itemCount = this.allLegacyTraitItemsPerEraIndex?.Length ?? 0;
      for (int eraIndex = 0; eraIndex < itemCount; ++eraIndex)
      {
        EmpireScreen_LegacyTraitItem item = this.allLegacyTraitItemsPerEraIndex[eraIndex];
        // Uses Unity's null comparison, so rows whose objects have been destroyed are skipped.
        if ((UnityEngine.Object) item != (UnityEngine.Object) null)
          item.UITransform.VisibleSelf = false;
      }
      this.allLegacyTraitItemsPerEraIndex = (EmpireScreen_LegacyTraitItem[]) null;
    }

    /// <summary>
    /// eraIndex is the era being viewed: rows up to it show their trait, and later rows in the span
    /// show as future.
    /// </summary>
    public override void Bind(int eraIndex)
    {
      base.Bind(eraIndex);
      int startEraIndex = Mathf.Max(Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex, 0);
      int endEraIndex = Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex;
      EraSummaryInfo[] allEraSummariesByEraIndex = Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex;
      IDatabase<FactionTrait> factionTraitDatabase = Databases.GetDatabase<FactionTrait>(false);
      // Only the start–end span is rebound; rows outside it keep the invalid state set at
      // presentation start.
      int itemIndex = startEraIndex;
      while (itemIndex <= endEraIndex)
      {
        EmpireScreen_LegacyTraitItem item = this.allLegacyTraitItemsPerEraIndex[itemIndex];
        if (!((UnityEngine.Object) item == (UnityEngine.Object) null))
        {
          ref EraSummaryInfo eraSummary = ref allEraSummariesByEraIndex[itemIndex];
          // For example, viewing era 2 with a span of 0–4 binds traits for eras 0, 1 and 2 and
          // binds eras 3 and 4 as future.
          if (eraIndex >= itemIndex)
            item.Bind(EmpireScreen_LegacyTraits.FindLegacyTrait(ref eraSummary, factionTraitDatabase));
          else
            item.BindAsFuture();
        }
        ++itemIndex;
      }
      // The section is made visible only after every row in the span has been bound.
      this.UITransform.VisibleSelf = true;
      this.RefreshStampTags();
    }

    public override void Unbind()
    {
      int startEraIndex = Mathf.Max(Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex, 1);
      int endEraIndex = Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex;
      int eraIndex = startEraIndex;
      while (eraIndex <= endEraIndex)
      {
        this.allLegacyTraitItemsPerEraIndex[eraIndex].Unbind();
        ++eraIndex;
      }
      base.Unbind();
    }

    /// <summary>
    /// Returns the first trait named in the summary that exists in the database and is not Hidden,
    /// or null when none qualifies. For example, names [A, B] where A is hidden gives B.
    /// </summary>
    private static FactionTrait FindLegacyTrait(
      ref EraSummaryInfo eraSummary,
      IDatabase<FactionTrait> factionTraitDatabase)
    {
      // A null name array counts as zero names, so the method returns null.
      int legacyTraitCount = eraSummary.LegacyTraitsName?.Length ?? 0;
      for (int legacyTraitIndex = 0; legacyTraitIndex < legacyTraitCount; ++legacyTraitIndex)
      {
        StaticString factionTraitDefinitionName = eraSummary.LegacyTraitsName[legacyTraitIndex];
        FactionTrait factionTraitReference = factionTraitDatabase.GetValue(factionTraitDefinitionName);
        if ((UnityEngine.Object) factionTraitReference != (UnityEngine.Object) null && !factionTraitReference.Hidden)
          return factionTraitReference;
      }
      return (FactionTrait) null;
    }

    private void RefreshStampTags()
    {
      StampUtils.RefreshTagsIfLoaded(ref this.Stamp, new StampUtils.ConditionnalSingleTagger(this.LegacyTraits_Tagger));
    }

    /// <summary>
    /// Adds the era-zero help-layer tag only while the viewed era is 0; for any other era it adds
    /// no tag.
    /// </summary>
    private bool LegacyTraits_Tagger(out StaticString tag)
    {
      tag = StaticString.Empty;
      if (this.EraIndex != 0)
        return false;
      tag = HelpLayerTags.EraZeroTag;
      return true;
    }
  }
}
