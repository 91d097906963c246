/*
 * Lists the religion influence items for the selected territory in a pooled table. Item reuse and
 * release go through static helpers on BeliefInfluencePin_InfluenceItem, fed by the religion
 * cursor snapshot. A negative territory index clears the items; otherwise the group is hidden when
 * no items are left. Load prepares the sample and table before the pool, and Unload releases the
 * pool.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ReligionInfluencePin_InfluenceGroup : UIComponent
  {
    [SerializeField]
    private UITable1D influenceItemsTable;
    [SerializeField]
    private ReligionInfluencePin_InfluenceItem influenceItemSample;
    private List<ReligionInfluencePin_InfluenceItem> currentInfluenceItems = new List<ReligionInfluencePin_InfluenceItem>();
    private Pool<ReligionInfluencePin_InfluenceItem> influenceItemsPool;

    public void Refresh(int selectedTerritoryIndex)
    {
      if (selectedTerritoryIndex < 0)
      {
        this.Clear();
      }
      else
      {
        TerritoryBeliefInfo territoryBelief = Snapshots.ReligionCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[selectedTerritoryIndex];
        // The pool is passed by ref, so any changes the helper makes to it stay in this field.
        BeliefInfluencePin_InfluenceItem.RefreshItems<ReligionInfluencePin_InfluenceItem>((BaseBeliefSnapshotData) Snapshots.ReligionCursorSnapshot.PresentationData, ref this.influenceItemsPool, this.currentInfluenceItems, selectedTerritoryIndex);
        bool hasInfluenceItems = this.currentInfluenceItems.Count > 0;
        // Only this branch changes visibility; the Clear path leaves the group's last visibility
        // as it was.
        this.UITransform.VisibleSelf = hasInfluenceItems;
      }
    }

    public void Clear() => BeliefInfluencePin_InfluenceItem.ReleaseInfluenceItems<ReligionInfluencePin_InfluenceItem>(ref this.influenceItemsPool, this.currentInfluenceItems);

    protected override void Load()
    {
      ((UIBehaviour) this.influenceItemSample).LoadIfNecessary();
      ((UIBehaviour) this.influenceItemsTable).LoadIfNecessary();
      base.Load();
      this.influenceItemsPool.Load((UIComponent) this.influenceItemsTable.UITransform, this.influenceItemSample);
    }

    protected override void Unload()
    {
      this.influenceItemsPool.Unload();
      base.Unload();
    }
  }
}
