/*
 * Lays out a settlement's strategic and luxury resources as a row of item slots, with one overflow
 * label per group counting the resources that don't fit. The input array is indexed by
 * ResourceType, and entries with no access level are skipped. Refresh counts the resources and
 * makes sure enough items exist. Strategics fill the slots first while one slot is kept for the
 * luxury group, then luxuries take what remains. A group that overflows gives one slot to its
 * count label, whose tooltip lists the hidden resources. Subclasses supply the parent transform
 * and the slot capacity, and PostLoad must run before Refresh to gather existing items.
 */
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Cyrotor.Extensions;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.UI.Tooltips;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using UnityEngine;

  public abstract class SettlementResourcesList : UIComponent
  {
    /// <summary>
    /// Serialized choice of which groups the list counts; All combines both flags.
    /// </summary>
    [Flags]
    private enum ResourceFilter
    {
      None = 0x00,
      Strategic = 0x01,
      Luxury = 0x02,
      All = 0x03,
    };

    /// <summary>
    /// Items in display order, gathered from children by PostLoad and grown by
    /// ReserveResourceItems.
    /// </summary>
    private List<SettlementResourceItem> allResourceItems = new List<SettlementResourceItem>();

    [SerializeField]
    private SettlementResourceItem resourceItemSample;

    [SerializeField]
    private UILabel extraStrategicsCountLabel;

    [SerializeField]
    private UITooltip extraStrategicsCountTooltip;

    [SerializeField]
    private UILabel extraLuxuriesCountLabel;

    [SerializeField]
    private UITooltip extraLuxuriesCountTooltip;

    [SerializeField]
    private ResourceFilter resourceFilter = ResourceFilter.All;

    //--

    protected abstract UITransform ResourceItemsGroup
    {
      // Parent under which items are found and new ones are instantiated.
      get;
    }

    //--

    public void PostLoad()
    {
      // Fills allResourceItems with the items already under the group, so later refreshes reuse
      // them.
      this.ResourceItemsGroup.GetComponentsInChildren<SettlementResourceItem>(this.allResourceItems);
    }

    public void PreUnload()
    {
      // Drops the references only; the item objects stay in the hierarchy.
      this.allResourceItems.Clear();
    }
    public bool Refresh(SettlementResourceInfo[] allResourceInfo)
    {
      CountResourceTypes(allResourceInfo, this.resourceFilter, out int numberOfStrategics, out int numberOfLuxuries);

      int allResourceCount = numberOfStrategics + numberOfLuxuries;
      // Capacity is the smaller of the subclass slot count and the resource count.
      int totalNumberOfResourceItems = this.ReserveResourceItems(allResourceCount);
      int numberOfUsedResourceItems = 0;
      int occupiedSlotCount = 0;

      int maxNumberOfResourceItems = totalNumberOfResourceItems;
      if (numberOfLuxuries > 0)
      {
        // Reserve one slot for the number of extra luxuries
        --maxNumberOfResourceItems;
      }

      this.Refresh(allResourceInfo, this.extraStrategicsCountLabel, this.extraStrategicsCountTooltip, GameUtils.Resources.IsStrategic, numberOfStrategics, maxNumberOfResourceItems, ref numberOfUsedResourceItems, ref occupiedSlotCount);

      if (numberOfLuxuries > 0)
      {
        // Luxuries get whatever the strategic group left unoccupied, after any slot its label
        // took. Example: with 5 slots, 4 strategics and 3 luxuries, all 4 strategics fit and 1
        // slot remains, so no luxury item is shown and the luxury label reads 3.
        int remainingSlots = totalNumberOfResourceItems - occupiedSlotCount;
        this.Refresh(allResourceInfo, this.extraLuxuriesCountLabel, this.extraLuxuriesCountTooltip, GameUtils.Resources.IsLuxury, numberOfLuxuries, remainingSlots, ref numberOfUsedResourceItems, ref occupiedSlotCount);
      }
      else
      {
        // The strategic label's visibility is set inside the group refresh; only the luxury label
        // needs hiding here.
        this.extraLuxuriesCountLabel.UITransform.VisibleSelf = false;
      }

      // Clear unused resource items
      int numberOfItems = this.allResourceItems.Count;
      for (int i = numberOfUsedResourceItems; i < numberOfItems; ++i)
      {
        this.allResourceItems[i].Clear();
      }

      // Returns whether any resource passed the filter.
      return numberOfStrategics > 0 || numberOfLuxuries > 0;
    }

    private static void CountResourceTypes(SettlementResourceInfo[] data, ResourceFilter resourceFilter, out int numberOfStrategics, out int numberOfLuxuries)
    {
      numberOfStrategics = 0;
      numberOfLuxuries = 0;

      int resourceTypeCount = data?.Length ?? 0;
      for (int i = 0; i < resourceTypeCount; ++i)
      {
        ref SettlementResourceInfo info = ref data[i];
        // The array position is the resource type.
        ResourceType resourceType = (ResourceType)i;

        if (info.AccessLevel == 0)
        {
          continue;
        }

        // A type that passes both checks counts as strategic only.
        if ((resourceFilter & ResourceFilter.Strategic) != 0 && GameUtils.Resources.IsStrategic(resourceType))
        {
          ++numberOfStrategics;
        }
        else if ((resourceFilter & ResourceFilter.Luxury) != 0 && GameUtils.Resources.IsLuxury(resourceType))
        {
          ++numberOfLuxuries;
        }
      }
    }

    private void Refresh(SettlementResourceInfo[] allResourceInfo, UILabel extraLabel, UITooltip extraTooltip, Func<ResourceType, bool> validator, int numberOfResources, int maxNumberOfSlots, ref int numberOfItems, ref int numberOfOccupiedSlots)
    {
      int prevNumberOfItems = numberOfItems;
      int lastResourceTypeIndex = this.RefreshResources(allResourceInfo, validator, numberOfResources, maxNumberOfSlots, ref numberOfItems);
      // Items used by this group alone, since numberOfItems carries over the count from the group
      // before.
      int numberOfusedItems = numberOfItems - prevNumberOfItems;
      numberOfOccupiedSlots += numberOfusedItems;

      // Resources that got no item are counted on the extra label, and its tooltip lists them
      // starting after the last one shown.
      int numberOfExtras = numberOfResources - numberOfusedItems;
      if (numberOfExtras > 0)
      {
        extraLabel.Text = Utils.FormatUtils.FormatAmount(numberOfExtras, true);
        extraTooltip.Message = this.ComputeExtrasTooltip(allResourceInfo, validator, lastResourceTypeIndex, numberOfExtras);

        // Let extra label be the last one
        extraLabel.transform.SetSiblingIndex(numberOfOccupiedSlots + 1);
        // The label itself takes a slot, which the luxury group's remaining count takes into
        // account.
        ++numberOfOccupiedSlots;
      }

      extraLabel.UITransform.VisibleSelf = numberOfExtras > 0;
    }
    /// <summary>
    /// Scans from startIndex for the next type with positive access that passes the validator;
    /// returns -1 when none remain.
    /// </summary>
    private int FindNextIndex(SettlementResourceInfo[] allResourceInfo, int startIndex, Func<ResourceType, bool> validator)
    {
      int numberOfResourceTypes = allResourceInfo?.Length ?? 0;
      for (int resourceTypeIndex = startIndex; resourceTypeIndex < numberOfResourceTypes; ++resourceTypeIndex)
      {
        if (allResourceInfo[resourceTypeIndex].AccessLevel <= 0)
        {
          continue;
        }

        ResourceType resourceType = (ResourceType)resourceTypeIndex;
        if (validator(resourceType))
        {
          return resourceTypeIndex;
        }
      }

      return -1;
    }

    private int RefreshResources(SettlementResourceInfo[] allResourceInfo, Func<ResourceType, bool> validator, int numberOfResources, int maxNumberOfSlots, ref int numberOfItems)
    {
      // When the group overflows, one slot is left for its count label. Example: 6 strategics and
      // 5 slots give 4 items and a label reading 2.
      int maxNumberOfResources = numberOfResources <= maxNumberOfSlots ? numberOfResources : maxNumberOfSlots - 1;

      int lastResourceIndex = -1;
      for (int i = 0; i < maxNumberOfResources; ++i)
      {
        int resourceTypeIndex = this.FindNextIndex(allResourceInfo, lastResourceIndex + 1, validator);
        if (resourceTypeIndex < 0)
        {
          // Stops early if fewer matching entries exist than were counted.
          break;
        }

        this.allResourceItems[numberOfItems++].Refresh((ResourceType)resourceTypeIndex, allResourceInfo[resourceTypeIndex].AccessLevel);
        lastResourceIndex = resourceTypeIndex;
      }

      // The last index shown lets the extras tooltip continue from the next entry.
      return lastResourceIndex;
    }

    private string ComputeExtrasTooltip(SettlementResourceInfo[] allResourceInfo, Func<ResourceType, bool> validator, int lastIndex, int numberOfExtras)
    {
      // The shared builder is cleared first so no earlier text is carried into this tooltip.
      GameUtils.StringBuilder.Clear();

      ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();
      for (int i = 0; i < numberOfExtras; ++i)
      {
        int resourceTypeIndex = this.FindNextIndex(allResourceInfo, lastIndex + 1, validator);
        if (resourceTypeIndex < 0)
        {
          break;
        }

        ResourceType resourceType = (ResourceType)resourceTypeIndex;
        UIMapper uiMapper = GameUtils.Resources.GetUIMapper(resourceType, ref empireInfo);

        // Each hidden resource adds its access level on a new line, followed by the symbol and
        // localized title, or an error-styled name when there is no mapper.
        GameUtils.StringBuilder.AppendInNewLine(
          TextUtils.FormatTextVariable(allResourceInfo[resourceTypeIndex].AccessLevel.Format()),
          "\n");

        if (uiMapper != null)
        {
          GameUtils.StringBuilder.Append($" {uiMapper.Symbol}{TextUtils.Localize(uiMapper.Title)}");
        }
        else
        {
          ResourceDefinition resourceDefinition = GameUtils.Resources.GetDefinition(resourceType);
          GameUtils.StringBuilder.Append($" {TextUtils.ErrorText(resourceDefinition?.Name.ToString() ?? resourceType.ToString())}");
        }

        lastIndex = resourceTypeIndex;
      }

      return GameUtils.StringBuilder.ToString();
    }

    private int ReserveResourceItems(int numberOfResources)
    {
      // Slot capacity comes from the subclass, based on the sample item's width, and is capped at
      // the resource count.
      int maxNumberOfResources = Mathf.Min(this.ComputeMaxNumberOfSlots(this.resourceItemSample.UITransform.Width), numberOfResources);

      UITransform resourceItemsGroup = this.ResourceItemsGroup;
      // Creates items until there is one per resource, even beyond the capacity that is returned.
      for (int i = this.allResourceItems.Count; i < numberOfResources; ++i)
      {
        this.allResourceItems.Add(resourceItemsGroup.InstantiateChild(this.resourceItemSample.transform).GetComponent<SettlementResourceItem>());
      }

      return maxNumberOfResources;
    }

    /// <summary>
    /// Subclasses give how many items of the given width fit.
    /// </summary>
    protected abstract int ComputeMaxNumberOfSlots(float itemWidth);
  }
}
