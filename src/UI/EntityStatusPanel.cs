/*
 * Shows an entity's status categories as a row of pooled StatusItem widgets that must fit a given
 * width. Categories that do not fit are folded into a counter label whose tooltip lists them.
 * Refresh copies non-hidden categories into a working list, sorts it, and places items in that
 * order while spending width, then updates the counter from the overflow. PostLoad loads the pool
 * and binds the counter tooltip, so it must run before Refresh. Bind only stores the entity GUID
 * passed to new items and the tooltip.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Cyrotor.Diagnostics;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EntityStatusPanel : UIShowable
    {
    #region Inspector

        [SerializeField] private UITable1D statusesTable = null;
        [SerializeField] private PrefabReference statusItemPrefab = null;

        [SerializeField] private UILabel multipleStatusesLabel = null;
        [SerializeField] private UITooltip multipleStatusesTooltip = null;

        [SerializeField] private UITransform tooltipAnchor = null;
        
    #endregion

    #region Field

        /// <summary>
        /// Tooltip data for the overflow counter, bound once in PostLoad and refreshed from the
        /// overflow list.
        /// </summary>
        [NonSerialized] private StatusCategoryTooltipTarget multipleStatusesTooltipTarget = new StatusCategoryTooltipTarget();

        /// <summary>
        /// Displayed items in display order. Reused items leave null slots here until
        /// ReleaseStatusItems trims them.
        /// </summary>
        private List<StatusItem> currentStatusItems = new List<StatusItem>();
        /// <summary>
        /// Sorted, visible categories rebuilt on each Refresh.
        /// </summary>
        private ListOfStruct<EntityStatusSummary.StatusCategoryInfo> workingStatusCategoryInfos = new ListOfStruct<EntityStatusSummary.StatusCategoryInfo>();
        /// <summary>
        /// Categories that got no item during the last layout; they feed the counter and its
        /// tooltip.
        /// </summary>
        private ListOfStruct<EntityStatusSummary.StatusCategoryInfo> multipleStatusesInfos = new ListOfStruct<EntityStatusSummary.StatusCategoryInfo>();

        private Pool<StatusItem> statusItemsPool;
        private SimulationEntityGUID entityGUID = SimulationEntityGUID.Zero;
        /// <summary>
        /// Number of items reserved in the pool when PostLoad runs.
        /// </summary>
        private static int numberOfStatusItemToPreInstantiate = 3;

    #endregion

    #region Methods

        public void PostLoad()
        {
            statusItemsPool.Load(statusesTable, statusItemPrefab, LoadStatusItem, UnloadStatusItemItem);
            statusItemsPool.ReserveItems(numberOfStatusItemToPreInstantiate);

            multipleStatusesTooltip.Bind(TooltipUtils.StatusCategory, multipleStatusesTooltipTarget, multipleStatusesTooltipTarget);
        }

        public void PreUnload()
        {
            ReleaseStatusItems();
            multipleStatusesTooltip.Unbind();
            
            statusItemsPool.Unload();
        }

        public bool ShouldBeShown(ref EntityStatusSummary entityStatusSummary)
            => entityStatusSummary.VisibleCount > 0;

        public bool IsBoundTo(SimulationEntityGUID entityGUID)
            => this.entityGUID == entityGUID;

        public void Bind(SimulationEntityGUID entityGUID)
        {
            this.entityGUID = entityGUID;
        }

        /// <summary>
        /// Resets the GUID, returns all items to the pool and empties both lists and the tooltip
        /// data.
        /// </summary>
        public void Unbind()
        {
            this.entityGUID = SimulationEntityGUID.Zero;
            ReleaseStatusItems();

            this.workingStatusCategoryInfos.Clear();
            this.multipleStatusesInfos.Clear();
            this.multipleStatusesTooltipTarget.Clear();
        }

        /// <summary>
        /// The order matters because RefreshMultipleStatuses reads the overflow list that
        /// RefreshStatusItems fills.
        /// </summary>
        public void Refresh(ref EntityStatusSummary statusSummary, float availableWidth)
        {
            FillAndSortStatusCategoryInfos(ref statusSummary);
            RefreshStatusItems(availableWidth);
            RefreshMultipleStatuses();
        }

        /// <summary>
        /// Measures the room left inside a parent table, then refreshes with that width.
        /// </summary>
        public void Refresh(ref EntityStatusSummary statusSummary, UITable1D parentTable1D, float additionalMargin = 0)
        {
            float availableWidth = ComputeAvailableWidthWithinTable1D(parentTable1D, additionalMargin);
            Refresh(ref statusSummary, availableWidth);
        }

        /// <summary>
        /// Filters out categories whose StatusCategory is hidden, then sorts the rest with the
        /// shared comparer.
        /// </summary>
        private void FillAndSortStatusCategoryInfos(ref EntityStatusSummary entityStatusSummary)
        {
            this.workingStatusCategoryInfos.Clear();
            int numberOfStatusCategoryInfo = entityStatusSummary.Count;

            for (int infoIndex = 0; infoIndex < numberOfStatusCategoryInfo; infoIndex++)
            {
                ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo = ref entityStatusSummary.Data[infoIndex];

                // Hidden status categories are not displayed.
                StatusCategory statusCategory = statusCategoryInfo.CategoryName.GetStatusCategory(); 
                if (statusCategory.Hidden)
                    continue;

                this.workingStatusCategoryInfos.Add(statusCategoryInfo);
            }

            AllocFreeSorter.Sort(this.workingStatusCategoryInfos.Data, GameUtils.Comparers.CompareStatusCategoryInfoRef);
        }

        /// <summary>
        /// Lays out items greedily in sorted order. Width for the counter is reserved first: its
        /// text width, twice the table margin, plus one spacing when there are several categories.
        /// For example, label 20, margin 4, spacing 6, three categories and 200 available reserve
        /// 34 and leave 166. A narrower later category can still fit after a wider one overflowed.
        /// </summary>
        private void RefreshStatusItems(float availableWidthForStatusItems)
        {
            this.multipleStatusesInfos.Clear();
            int numberOfStatusItem = 0;

            int statusCategoryCount = this.workingStatusCategoryInfos.Length;

            float widthOfStatusesTooltipItem = multipleStatusesLabel.TextWidthWithMargins + (float)statusesTable.Margin * 2;
            if (statusCategoryCount > 1)
                widthOfStatusesTooltipItem += statusesTable.Spacing;

            availableWidthForStatusItems -= widthOfStatusesTooltipItem;

            // When nothing is left after the reservation, existing items are left untouched.
            if (availableWidthForStatusItems <= 0)
            {
                LogError("We don't have the space to feedback statuses. This should not happen !");
                return;
            }

            // Disable table computation while we're manually updating items size, to prevent useless iteration.
            statusesTable.enabled = false;

            for (int index = 0; index < statusCategoryCount; index++)
            {
                ref EntityStatusSummary.StatusCategoryInfo workingStatusCategoryInfo = ref this.workingStatusCategoryInfos.Data[index];
                StatusCategory statusCategory = workingStatusCategoryInfo.CategoryName.GetStatusCategory();

                StatusItem statusItem = null;
                // Searching from the next display slot skips items already placed in this pass.
                int indexOfStatusItem = IndexOfStatusItem(statusCategory.Name, startingIndex: numberOfStatusItem);

                // Existing item
                if (indexOfStatusItem >= 0)
                {
                    statusItem = currentStatusItems[indexOfStatusItem];

                    float wantedWidth = statusItem.ComputeWantedWidth(ref workingStatusCategoryInfo);

                    // An existing item that no longer fits is hidden, pooled and removed outright,
                    // so later entries shift down one slot.
                    if (wantedWidth > availableWidthForStatusItems)
                    {
                        statusItem.Hide(doInstantly: true);
                        statusItem.Unbind();
                        statusItemsPool.ReleaseItem(statusItem);
                        currentStatusItems.RemoveAt(indexOfStatusItem);

                        this.multipleStatusesInfos.Add(workingStatusCategoryInfo);
                    }
                    else
                    {
                        // The old slot becomes null and the item is inserted at its display slot,
                        // keeping the remaining indices aligned.
                        currentStatusItems[indexOfStatusItem] = null;
                        statusItem.Refresh(ref workingStatusCategoryInfo, false);
                        currentStatusItems.Insert(numberOfStatusItem++, statusItem);

                        availableWidthForStatusItems -= wantedWidth;
                        statusItem.Show(doInstantly: true);
                    }
                }
                // New item
                else
                {
                    // A pool item is taken only to measure the width. It is bound only if it fits;
                    // otherwise it goes straight back unbound.
                    statusItem = statusItemsPool.GetOrCreateItem(false);

                    float wantedWidth = statusItem.ComputeWantedWidth(ref workingStatusCategoryInfo);

                    if (wantedWidth > availableWidthForStatusItems)
                    {
                        statusItemsPool.ReleaseItem(statusItem);

                        this.multipleStatusesInfos.Add(workingStatusCategoryInfo);
                    }
                    else
                    {
                        availableWidthForStatusItems -= wantedWidth;

                        statusItem.Bind(this.entityGUID, ref workingStatusCategoryInfo);
                        // New items appear animated, while reused ones are shown instantly.
                        statusItem.Show(doInstantly: false);

                        currentStatusItems.Insert(numberOfStatusItem++, statusItem);
                    }
                }
            }

            // Drops stale items and null slots beyond the placed items.
            ReleaseStatusItems(numberOfStatusItem);

            // Set correct item order.
            {
                // Sibling order follows list order, so the table arranges items in the sorted
                // category order.
                int count = this.currentStatusItems.Count;
                for(int index = 0; index < count; ++index)
                    this.currentStatusItems[index].transform.SetSiblingIndex(index);
            }

            // Re-enable table after updates.
            statusesTable.enabled = true;
        }

        /// <summary>
        /// Shows the counter only when categories overflowed and moves it after all items. One
        /// overflowed category gets that category's own tooltip; several get the generic
        /// multiple-status tooltip listing their names.
        /// </summary>
        private void RefreshMultipleStatuses()
        { 
            int multipleStatuesCount = this.multipleStatusesInfos.Length;
            this.multipleStatusesLabel.UITransform.VisibleSelf = multipleStatuesCount > 0;
            
            if (multipleStatuesCount <= 0)
                return;

            multipleStatusesLabel.Text = multipleStatuesCount.FormatAmount(mustYellowIfNotZero: true);

            // Set label as last sibling.
            multipleStatusesLabel.transform.SetAsLastSibling();

            if (multipleStatuesCount == 1)
                multipleStatusesTooltipTarget.Refresh(ref this.multipleStatusesInfos.Data[0], this.entityGUID);
            else
                multipleStatusesTooltipTarget.Refresh(this.multipleStatusesInfos, this.entityGUID);
        }

        /// <summary>
        /// Arranges the parent first so child widths are current. Its width minus both margins and
        /// the extra margin is reduced by each other visible child's width and by the spacing
        /// between visible children. Example: width 300, margin 5, spacing 6, this panel plus one
        /// visible 80-wide sibling gives 300 - 10 - 80 - 6 = 204.
        /// </summary>
        private float ComputeAvailableWidthWithinTable1D(UITable1D parentTable1D, float additionalMargin)
        {
            parentTable1D.ArrangeChildren();

            UITransform selfUITransform = this.UITransform;
            UITransform parentUITransform = parentTable1D.UITransform;
            float availableWidth = parentUITransform.Width - (parentTable1D.Margin * 2) - additionalMargin;

            var children = parentUITransform.Children;
            int childrenCount = children.Count;
            int visibleChildrenCount = 0;

            for (int index = 0; index < childrenCount; index++)
            {
                UITransform child = children.Data[index];
                // Hidden children take no width and add no gap.
                if (!child.VisibleGlobally)
                    continue;

                // The panel's own width is not subtracted, but it still counts toward the gaps
                // when visible.
                if (child != selfUITransform)
                    availableWidth -= child.Width;

                visibleChildrenCount++;
            }

            availableWidth -= ((visibleChildrenCount - 1) * parentTable1D.Spacing);

            return availableWidth;
        }

        /// <summary>
        /// Null slots left during RefreshStatusItems are skipped.
        /// </summary>
        private int IndexOfStatusItem(StaticString statusCategoryName, int startingIndex = 0)
        {
            int count = this.currentStatusItems.Count;
            for (int index = startingIndex; index < count; index++)
            {
                StatusItem statusItem = this.currentStatusItems[index];
                if (statusItem != null && statusItem.IsBoundTo(statusCategoryName))
                    return index;
            }

            return -1;
        }

        /// <summary>
        /// Hides, unbinds and pools every item from startingIndex on, then trims the list; 0 clears
        /// all.
        /// </summary>
        private void ReleaseStatusItems(int startingIndex = 0)
        {
            int count = this.currentStatusItems.Count;
            for (int index = startingIndex; index < count; index++)
            {
                StatusItem statusItem = this.currentStatusItems[index];
                if (statusItem != null)
                {
                    statusItem.Hide(doInstantly: true);
                    statusItem.Unbind();
                    statusItemsPool.ReleaseItem(statusItem);
                }
            }

            this.currentStatusItems.RemoveRange(startingIndex, count - startingIndex);
        }

        #region Pool methods

        /// <summary>
        /// Pool creation hook: items start hidden and are given the shared tooltip anchor, placed
        /// upper-center against its bounds.
        /// </summary>
        private void LoadStatusItem(StatusItem statusItem)
        {
            statusItem.LoadIfNecessary();
            statusItem.UITransform.VisibleSelf = false;

            statusItem.PostLoad(
                tooltipAnchor,
                UITooltipAnchorMode.UpperCenter | UITooltipAnchorMode.AnchorToBounds);
        }

        /// <summary>
        /// Pool teardown hook, the counterpart of the PostLoad call in LoadStatusItem.
        /// </summary>
        private void UnloadStatusItemItem(StatusItem statusItem)
        {
            statusItem.PreUnload();
        }

        #endregion

    #endregion
    }
}
