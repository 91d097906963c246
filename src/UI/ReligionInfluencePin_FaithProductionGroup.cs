/*
 * Builds the faith production panel for the selected territory. It has a fixed row for the local
 * religion and a pooled, sorted list of rows for each other religion that has non-zero faith or
 * holy sites there. Load sets up the pool from the sample cartouche and then finds or creates the
 * local row. Refresh clears everything when the territory index is negative; otherwise it
 * refreshes both parts and shows the separator only when both are present. Rows whose religion
 * still qualifies are reused between refreshes and bound again only when their territory changed.
 * Rows that no longer qualify go back to the pool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Mask;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ReligionInfluencePin_FaithProductionGroup : UIComponent
  {
    [SerializeField]
    private UILabel localReligionName;
    [Header("Faith Production Details")]
    [SerializeField]
    private ReligionInfluencePin_DetailsCartouche detailsCartoucheSample;
    [SerializeField]
    private UITransform localReligionDetailsCartoucheGroup;
    [SerializeField]
    private UITable1D detailsCartouchesTable;
    private Pool<ReligionInfluencePin_DetailsCartouche> detailsCartouchesPool;
    [NonSerialized]
    private ReligionInfluencePin_DetailsCartouche localReligionFaithDetailsItem;
    /// <summary>
    /// Holds the rows for other religions in display order; during RefreshOtherReligions, slots
    /// from the write position onward can be null where a row was moved forward.
    /// </summary>
    private List<ReligionInfluencePin_DetailsCartouche> currentDetailsCartouches = new List<ReligionInfluencePin_DetailsCartouche>();
    [SerializeField]
    private UITransform separator;

    public void Refresh(int selectedTerritoryIndex)
    {
      // A negative index means no territory is selected.
      if (selectedTerritoryIndex < 0)
      {
        this.Clear();
      }
      else
      {
        this.RefreshLocalReligion(selectedTerritoryIndex);
        this.RefreshOtherReligions(selectedTerritoryIndex);
        // The separator is shown only when it sits between two visible sections.
        this.separator.VisibleSelf = this.currentDetailsCartouches.Count > 0 && this.localReligionFaithDetailsItem.UITransform.VisibleSelf;
      }
    }

    public void Clear()
    {
      this.ReleaseDetailsCartouches();
      this.localReligionFaithDetailsItem.Unbind();
    }

    protected override void Load()
    {
      ((UIBehaviour) this.detailsCartouchesTable).LoadIfNecessary();
      ((UIBehaviour) this.detailsCartoucheSample).LoadIfNecessary();
      base.Load();
      // The pool gets a callback that hides a cartouche.
      this.detailsCartouchesPool.Load((UIComponent) this.detailsCartouchesTable.UITransform, this.detailsCartoucheSample, (System.Action<ReligionInfluencePin_DetailsCartouche>) (i => i.UITransform.VisibleSelf = false));
      // An existing child cartouche under the local group is reused; the sample is cloned there
      // only when none exists.
      this.localReligionFaithDetailsItem = this.localReligionDetailsCartoucheGroup.GetComponentInChildren<ReligionInfluencePin_DetailsCartouche>();
      if (!((UnityEngine.Object) this.localReligionFaithDetailsItem == (UnityEngine.Object) null))
        return;
      this.localReligionFaithDetailsItem = ((Component) this.localReligionDetailsCartoucheGroup.InstantiateChild(this.detailsCartoucheSample.transform, "LocalReligion _FaithDetailsItem")).GetComponent<ReligionInfluencePin_DetailsCartouche>();
    }

    protected override void Unload()
    {
      // The reference is dropped here and looked up again on the next Load.
      this.localReligionFaithDetailsItem = null;
      this.detailsCartouchesPool.Unload();
      base.Unload();
    }

    private void RefreshLocalReligion(int selectedTerritoryIndex)
    {
      int religionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
      // Without a local religion the name, group and row are hidden, and no snapshot data is read.
      bool hasLocalReligion = religionIndex >= 0;
      this.localReligionName.UITransform.VisibleSelf = hasLocalReligion;
      this.localReligionDetailsCartoucheGroup.VisibleSelf = hasLocalReligion;
      this.localReligionFaithDetailsItem.UITransform.VisibleSelf = hasLocalReligion;
      if (!hasLocalReligion)
        return;
      ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex];
      ref ArrayWithFrame<TenetInfo> tenetInfos = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
      this.localReligionName.Text = religionInfo.Name.ToString();
      this.localReligionName.Color = Utils.GameUtils.Religion.FindColor(ref religionInfo, ref tenetInfos);
      // Binding again only when the religion or territory changed keeps the faith tooltip from
      // being rebound on every refresh.
      if (this.localReligionFaithDetailsItem.ReligionIndex != religionIndex || this.localReligionFaithDetailsItem.TerritoryIndex != selectedTerritoryIndex)
        this.localReligionFaithDetailsItem.Bind(religionIndex, selectedTerritoryIndex);
      // Both per-religion arrays already refer to the selected territory and are indexed by
      // religion.
      FixedPoint faithValue = Snapshots.ReligionCursorSnapshot.PresentationData.SelectedTerritoryFaithPerReligionIndex[religionIndex];
      int holySiteCount = Snapshots.ReligionCursorSnapshot.PresentationData.SelectedTerritoryHolySitesCountPerReligionIndex[religionIndex];
      this.localReligionFaithDetailsItem.Refresh(faithValue, holySiteCount);
    }

    private void RefreshOtherReligions(int selectedTerritoryIndex)
    {
      int localReligionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
      int index = 0;
      int beliefCount = Snapshots.ReligionCursorSnapshot.PresentationData.BeliefCount;
      // Belief indices from 0 to BeliefCount - 1 are used directly as religion indices.
      for (int religionIndex = 0; religionIndex < beliefCount; ++religionIndex)
      {
        if (religionIndex != localReligionIndex)
        {
          FixedPoint reachableFaithValue = Snapshots.ReligionCursorSnapshot.PresentationData.SelectedTerritoryFaithPerReligionIndex[religionIndex];
          int reachableHolySiteCount = Snapshots.ReligionCursorSnapshot.PresentationData.SelectedTerritoryHolySitesCountPerReligionIndex[religionIndex];
          // A religion gets a row if either its faith or its holy-site count is non-zero.
          if (!(reachableFaithValue == (FixedPoint) 0) || reachableHolySiteCount != 0)
          {
            ReligionInfluencePin_DetailsCartouche detailsCartouche = null;
            // The search starts at the write position because earlier entries are rows already
            // placed in this pass.
            int existingIndex = this.IndexOfDetailsCartouche(religionIndex, index);
            if (existingIndex < 0)
            {
              detailsCartouche = this.detailsCartouchesPool.GetOrCreateItem();
              detailsCartouche.Bind(religionIndex, selectedTerritoryIndex);
            }
            else
            {
              detailsCartouche = this.currentDetailsCartouches[existingIndex];
              // The old slot is set to null so later searches and the final release skip the moved
              // row. For example, with [r1, r3], finding r3 first gives [r3, r1, null] after the
              // insert at 0.
              this.currentDetailsCartouches[existingIndex] = null;
              if (detailsCartouche.TerritoryIndex != selectedTerritoryIndex)
                detailsCartouche.Bind(religionIndex, selectedTerritoryIndex);
            }
            detailsCartouche.Refresh(reachableFaithValue, reachableHolySiteCount);
            // Insert shifts the remaining old entries right, so the ones not yet visited stay
            // after the write position.
            this.currentDetailsCartouches.Insert(index++, detailsCartouche);
          }
        }
      }
      // Entries from the write position onward are rows that did not qualify this time, plus null
      // slots; the rows are unbound and pooled and the list is cut to the new count.
      this.ReleaseDetailsCartouches(index);
      // The sort uses the cartouche's CompareTo: faith descending, then holy sites descending,
      // then religion index ascending.
      this.currentDetailsCartouches.Sort();
      // The transform sibling order is set to match the sorted list, so the table displays the
      // rows in that order.
      for (int cartoucheIndex = 0; cartoucheIndex < index; ++cartoucheIndex)
        this.currentDetailsCartouches[cartoucheIndex].transform.SetSiblingIndex(cartoucheIndex);
    }

    /// <summary>
    /// The default start of 0 releases every row.
    /// </summary>
    private void ReleaseDetailsCartouches(int startIndex = 0)
    {
      int count = this.currentDetailsCartouches.Count;
      for (int index = startIndex; index < count; ++index)
      {
        ReligionInfluencePin_DetailsCartouche detailsCartouche = this.currentDetailsCartouches[index];
        if (!((UnityEngine.Object) detailsCartouche == (UnityEngine.Object) null))
        {
          detailsCartouche.Unbind();
          this.detailsCartouchesPool.ReleaseItem(detailsCartouche);
        }
      }
      this.currentDetailsCartouches.RemoveRange(startIndex, count - startIndex);
    }

    /// <summary>
    /// Null slots are skipped, and -1 means no row for that religion was found from startIndex
    /// onward.
    /// </summary>
    private int IndexOfDetailsCartouche(int religionIndex, int startIndex = 0)
    {
      int count = this.currentDetailsCartouches.Count;
      for (int index = startIndex; index < count; ++index)
      {
        ReligionInfluencePin_DetailsCartouche detailsCartouche = this.currentDetailsCartouches[index];
        if (!((UnityEngine.Object) detailsCartouche == (UnityEngine.Object) null) && detailsCartouche.ReligionIndex == religionIndex)
          return index;
      }
      return -1;
    }
  }
}
