/*
 * Lists the strategic resources an action still lacks, with one pooled ResourceItem per resource
 * up to a serialized maximum and a count label with a tooltip for the overflow. PostLoad must run
 * before Refresh, because it loads the item pool and binds the overflow tooltip; PreUnload undoes
 * both. Refresh reuses existing items already bound to the same resource, releases the leftovers
 * to the pool, and then hands the remaining entries to the overflow label. Between refreshes,
 * currentMissingResourceItems mirrors the visible items in sibling order.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Display missing informations for <see cref="ActionItem"/>
    /// </summary>
    public class ActionItem_MissingStrategics : UIShowable, IActionAppendix
    {
        #region Fields

        #region Serialized

        /// <summary>
        /// Total slots in the row; when there are more resources than this, one slot goes to the
        /// overflow label instead of an item.
        /// </summary>
        [SerializeField]
        private int maximumNumberOfResourceItems = 2;

        [SerializeField]
        private UITransform missingResourcesTable;

        [SerializeField]
        private PrefabReference missingResourceItemPrefab;

        [SerializeField]
        private UILabel multipleMissingResourcesLabel;

        [SerializeField]
        private UITooltip multipleMissingResourcesTooltip;

        [SerializeField]
        private StyleAdditionalTagListeners multipleMissingResourcesStyleTagListeners;

        #endregion

        #region Serialized not

        [System.NonSerialized]
        private MultipleMissingResourcesTooltipTarget multipleMissingResourcesTooltipTarget = new MultipleMissingResourcesTooltipTarget();

        #endregion

        #region Private and protected

        /// <summary>
        /// Reused buffer for the entries that did not get their own item; the overflow tooltip
        /// target is pointed at its backing array.
        /// </summary>
        private ListOfStruct<ResourceAccessInfo> otherMissingStrategicResourceInfos = new ListOfStruct<ResourceAccessInfo>();

        private Pool<ResourceItem> missingResourceItemsPool;

        /// <summary>
        /// Items in display order; during Refresh, a slot whose item was moved forward is set to
        /// null so it is neither matched again nor released.
        /// </summary>
        private List<ResourceItem> currentMissingResourceItems = new List<ResourceItem>();

        private UITransform tooltipAnchor;

        #endregion

        #endregion

        #region Public

        /// <summary>
        /// Initialize
        /// </summary>
        public void PostLoad(UITransform tooltipAnchor)
        {
            // Assigned before the pool is loaded, because LoadResourceItem, which the pool calls
            // for the items it creates, passes this anchor to each item.
            this.tooltipAnchor = tooltipAnchor;

            this.missingResourceItemsPool.Load(this.missingResourcesTable.UITransform, this.missingResourceItemPrefab, this.LoadResourceItem, this.UnloadResourceItem);
            this.missingResourceItemsPool.ReserveItems(this.maximumNumberOfResourceItems);

            this.multipleMissingResourcesStyleTagListeners.Reload();
            this.multipleMissingResourcesTooltipTarget.Title = AvailableConstructionItem_BottomInformations.MultipleMissingResourcesTitleKey;
            this.multipleMissingResourcesTooltipTarget.Description = AvailableConstructionItem_BottomInformations.MultipleMissingResourcesDescriptionKey;
            this.multipleMissingResourcesTooltip.Bind(TooltipUtils.Constructible, this.multipleMissingResourcesTooltipTarget, this.multipleMissingResourcesTooltipTarget);
        }

        public void PreUnload()
        {
            this.tooltipAnchor = null;

            this.multipleMissingResourcesStyleTagListeners.Unload();
            this.multipleMissingResourcesTooltipTarget.Clear();
            this.multipleMissingResourcesTooltip.Unbind();
        }

        /// <summary>
        /// Refresh missing strategics resources
        /// </summary>
        public void Refresh(ListOfStruct<ResourceAccessInfo> resourceAccessInfos)
        {
            // A null list counts as empty, which hides the overflow label and, through
            // UpdateVisibility, the whole appendix.
            int length = resourceAccessInfos?.Length ?? 0;

            int amount = length;
            // Worked case: with a maximum of 2 and 5 missing resources, only 1 item is shown and
            // the other 4 go to the overflow label; with 2 or fewer, every resource gets an item
            // and no overflow is shown.
            if (length > maximumNumberOfResourceItems)
            {
                amount = maximumNumberOfResourceItems - 1;
            }

            // The table component stays disabled while children are reused, reordered and
            // released, and is re-enabled only after the overflow label has been placed.
            missingResourcesTable.enabled = false;
            int resourceItemIndex = 0;
            for (int resourceAccessInfoIndex = 0; resourceAccessInfoIndex < amount; resourceAccessInfoIndex++)
            {
                ref ResourceAccessInfo resourceAccessInfo = ref resourceAccessInfos.Data[resourceAccessInfoIndex];
                ResourceItem resourceItem = null;
                // The search starts at resourceItemIndex, because the slots before it already hold
                // items placed during this refresh.
                int index = IndexOfResourceItem(resourceAccessInfo.ResourceDefinitionName, resourceItemIndex);
                if (index >= 0)
                {
                    resourceItem = currentMissingResourceItems[index];
                    // Nulling the old slot keeps ReleaseResourceItems from returning this reused
                    // item to the pool.
                    currentMissingResourceItems[index] = null;
                }
                else
                {
                    resourceItem = missingResourceItemsPool.GetOrCreateItem(false);
                    resourceItem.Bind(resourceAccessInfo.ResourceDefinitionName, null);
                }
                resourceItem.Refresh(ref resourceAccessInfo, false);
                resourceItem.transform.SetSiblingIndex(resourceItemIndex);
                resourceItem.UITransform.VisibleSelf = true;
                // Insert shifts the remaining old items one place back instead of overwriting one
                // of them.
                currentMissingResourceItems.Insert(resourceItemIndex++, resourceItem);
            }
            this.ReleaseResourceItems(resourceItemIndex);

            this.RefreshOtherMissingResources(resourceAccessInfos, length, resourceItemIndex);

            missingResourcesTable.enabled = true;

            this.UpdateVisibility(length > 0, instant: true);
        }

        private void RefreshOtherMissingResources(ListOfStruct<ResourceAccessInfo> resourceAccessInfos, int resourceAccessInfosLength, int startingIndex)
        {
            // Requires more than one resource and at least one without its own item; for example,
            // 3 resources with a maximum of 2 give startingIndex 1 and an overflow count of 2.
            bool showOtherMissingResources = resourceAccessInfosLength > 1 && startingIndex >= 0 && startingIndex < resourceAccessInfosLength;

            this.multipleMissingResourcesLabel.UITransform.VisibleSelf = showOtherMissingResources;
            if (!showOtherMissingResources)
            {
                return;
            }

            otherMissingStrategicResourceInfos.Clear();
            for (int i = startingIndex; i < resourceAccessInfosLength; i++)
            {
                otherMissingStrategicResourceInfos.Add(ref resourceAccessInfos.Data[i]);
            }

            // Shows how many resources were left out, not the total.
            this.multipleMissingResourcesLabel.Text = Utils.FormatUtils.FormatAmount(resourceAccessInfosLength - startingIndex, true);

            this.multipleMissingResourcesTooltipTarget.ResourceAccessInfos = this.otherMissingStrategicResourceInfos.Data;
            this.multipleMissingResourcesTooltipTarget.ResourceAccessInfosCount = this.otherMissingStrategicResourceInfos.Length;

            this.multipleMissingResourcesStyleTagListeners.ClearTags();
            this.multipleMissingResourcesStyleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.NotEnoughResources);
            this.multipleMissingResourcesStyleTagListeners.ApplyTags();

            // Moved last so it stays after the item siblings that were reordered above.
            this.multipleMissingResourcesLabel.transform.SetAsLastSibling();
        }

        private int IndexOfResourceItem(StaticString resourceName, int startIndex = 0)
        {
            // i holds the list count, fixed when the loop starts; the method returns the first
            // non-null item bound to the name, or -1.
            for (int i = this.currentMissingResourceItems.Count, j = startIndex; j < i; j++)
            {
                ResourceItem resourceItem = currentMissingResourceItems[j];
                if (resourceItem != null && resourceItem.IsBoundTo(resourceName))
                {
                    return j;
                }
            }

            return -1;
        }

        private void ReleaseResourceItems(int startIndex = 0)
        {
            int count = currentMissingResourceItems.Count;
            for (int i = startIndex; i < count; i++)
            {
                ResourceItem resourceItem = currentMissingResourceItems[i];
                if (resourceItem != null)
                {
                    missingResourceItemsPool.ReleaseItem(resourceItem);
                    // Each non-null leftover is released to the pool, hidden and unbound; null
                    // slots stand for items that were already reused.
                    resourceItem.UITransform.VisibleSelf = false;
                    resourceItem.Unbind();
                }
            }
            // Trims the list so it holds only the items placed in this refresh.
            currentMissingResourceItems.RemoveRange(startIndex, count - startIndex);
        }

        private void LoadResourceItem(ResourceItem item)
        {
            // Pool load callback: a new item starts hidden until Refresh shows it, and it gets the
            // anchor set in PostLoad.
            item.UITransform.VisibleSelf = false;
            item.SetTooltipAnchor(tooltipAnchor);
        }

        /// <summary>
        /// Pool unload callback that clears the anchor given by LoadResourceItem.
        /// </summary>
        private void UnloadResourceItem(ResourceItem item) => item.SetTooltipAnchor(null);

        #endregion

        #region IActionAppendix

        void IActionAppendix.LoadIfNecessary() => base.LoadIfNecessary();

        #endregion
    }
}
