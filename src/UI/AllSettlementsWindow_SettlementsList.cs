/*
 * Builds and orders the rows of the all-settlements window. Each Refresh filters the snapshot's
 * local settlements by list mode (cities or outposts) and, in merge mode, by adjacency. It reuses
 * rows already on screen for the same settlement, draws new rows from a pool and returns the rest
 * to it. The rows are then sorted with the list itself acting as comparer, through a per-sort
 * comparison table, a settlement guid tie-break and the descending toggle. DoPostLoad creates one
 * sort button per Sort value except None; a click on a button or on the descending toggle goes
 * through SetSort, which re-sorts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class AllSettlementsWindow_SettlementsList : UIShowable, IComparer<AllSettlementsWindow_SettlementItem>
    {
        // Types
        
        [CanGenerateUIMapper(Prefix = "AllSettlementsListMode")]
        public enum Mode
        {
            Cities,
            Outposts,
            [ExcludeFromUIMapperGeneration]
            Count
        }


        [CanGenerateUIMapper(Prefix = "AllSettlementsSort")]
        public enum Sort
        {
            [ExcludeFromUIMapperGeneration]
            None,

            TurnsSinceFoundation,

            GrowthNet,
            ProductionNet,
            MoneyNet,
            ScienceNet,

            Population,

            ExtensionDistrictsCount,

            Fortification
        }


        // Statics
        public static readonly Func<AllSettlementsWindow_SettlementItem, AllSettlementsWindow_SettlementItem, int>[] SettlementItemComparersPerSort;


        // Fields
        [Header("List")]
        [SerializeField]
        private UITransform settlementItemsGroup;
        [SerializeField]
        private AllSettlementsWindow_SettlementItem settlementItemSample;
        private Pool<AllSettlementsWindow_SettlementItem> settlementItemPool;
        private List<AllSettlementsWindow_SettlementItem> currentSettlementItems = new List<AllSettlementsWindow_SettlementItem>();

        [Header("Sort")]
        [SerializeField]
        private UITransform sortItemTable;
        [SerializeField]
        private AllSettlementsWindow_SortItem sortItemSample;
        private AllSettlementsWindow_SortItem[] allSortItemsPerSort;
        [SerializeField]
        private UIToggle descendingToggle;
        [SerializeField]
        private UITooltip descendingTooltip;

        private Mode currentMode = Mode.Count;

        private Sort currentSort;


        // Properties
        public Mode CurrentMode
        {
            get
            {
                return this.currentMode;
            }
        }


        // Methods

        static AllSettlementsWindow_SettlementsList()
        {
            // The table has one slot per Sort value, indexed by the enum's integer value; the None
            // slot stays null. Each comparer orders ascending by a cached value of the row.
            SettlementItemComparersPerSort = new Func<AllSettlementsWindow_SettlementItem, AllSettlementsWindow_SettlementItem, int>[Enum.GetValues(typeof(Sort)).Length];
            SettlementItemComparersPerSort[(int)Sort.GrowthNet] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.GrowthNet.CompareTo(rhs.Cache.GrowthNet);
            SettlementItemComparersPerSort[(int)Sort.ProductionNet] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.ProductionNet.CompareTo(rhs.Cache.ProductionNet);
            SettlementItemComparersPerSort[(int)Sort.MoneyNet] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.MoneyNet.CompareTo(rhs.Cache.MoneyNet);
            SettlementItemComparersPerSort[(int)Sort.ScienceNet] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.ScienceNet.CompareTo(rhs.Cache.ScienceNet);
            SettlementItemComparersPerSort[(int)Sort.Population] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.Population.CompareTo(rhs.Cache.Population);
            SettlementItemComparersPerSort[(int)Sort.ExtensionDistrictsCount] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.ExtensionDistrictsCount.CompareTo(rhs.Cache.ExtensionDistrictsCount);
            SettlementItemComparersPerSort[(int)Sort.Fortification] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => lhs.Cache.Fortification.CompareTo(rhs.Cache.Fortification);
            // Negated because a later foundation turn means fewer turns since foundation: turns 10
            // and 30 compare as -1, negated to 1, so in ascending order the row founded on turn 30
            // comes first.
            SettlementItemComparersPerSort[(int)Sort.TurnsSinceFoundation] = (AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs) => -lhs.Cache.FoundationTurn.CompareTo(rhs.Cache.FoundationTurn);
        }

        public IEnumerator DoPostLoad()
        {
            int numberOfSorts = Enum.GetValues(typeof(Sort)).Length;
            // One child is reserved per Sort value, None included, but None gets no button; after
            // None is skipped, childIndex runs one behind sortIndex.
            yield return sortItemTable.DoReserveChildren(numberOfSorts, sortItemSample.transform, "Item");
            // Indexed by Sort value; the None slot stays null, which is why SetSort and PreUnload
            // use null-conditional access.
            allSortItemsPerSort = new AllSettlementsWindow_SortItem[numberOfSorts];
            int childIndex = 0;
            AllSettlementsWindow_SortItem[] allSortItems = sortItemTable.GetComponentsInChildren<AllSettlementsWindow_SortItem>();
            for (int sortIndex = 0; sortIndex < numberOfSorts; sortIndex++)
            {
                Sort sort = (Sort)sortIndex;
                if (sort != Sort.None)
                {
                    AllSettlementsWindow_SortItem sortItem = allSortItems[childIndex++];
                    sortItem.Bind(sort);
                    sortItem.Switch += this.SortItem_Switch;
                    sortItem.UITransform.VisibleSelf = true;
                    allSortItemsPerSort[sortIndex] = sortItem;
                }
            }
            int numberOfChildren = (allSortItems != null) ? allSortItems.Length : 0;
            // Hides any children beyond the bound buttons, such as the one reserved for None.
            while (childIndex < numberOfChildren)
            {
                allSortItems[childIndex++].UITransform.VisibleSelf = false;
            }
            // Moves the descending toggle after the sort buttons in sibling order.
            descendingToggle.transform.SetAsLastSibling();
            yield return this.settlementItemPool.DoReserveItems(15);
        }

        public void PreUnload()
        {
            // Unbinds each button, skipping the null None slot, then drops the array so a later
            // SetSort finds no buttons to update.
            int numberOfSorts = (allSortItemsPerSort != null) ? allSortItemsPerSort.Length : 0;
            for (int sortIndex = 0; sortIndex < numberOfSorts; sortIndex++)
            {
                AllSettlementsWindow_SortItem sortItem = allSortItemsPerSort[sortIndex];
                sortItem?.Unbind();
            }
            allSortItemsPerSort = null;
        }

        public void SetSort(Sort sort, bool descending)
        {
            int sortIndex = (int)sort;
            int numberOfSorts = allSortItemsPerSort?.Length ?? 0;
            for (int i = 0; i < numberOfSorts; i++)
            {
                // Turns on only the button whose Sort value equals the requested one.
                allSortItemsPerSort[i]?.SetState(sortIndex == i);
            }
            this.currentSort = sort;
            this.descendingToggle.State = descending;
            // The tooltip text follows the toggle state just set.
            this.descendingTooltip.Message = (descendingToggle.State ? "%AllSettlementsWindowDescendingButtonDescription" : "%AllSettlementsWindowAscendingButtonDescription");
            this.SortSettlementItems();
        }

        public void Refresh(AllSettlementsWindow.Mode mode, Mode listMode, ref AllSettlementsWindow.EmpireWideCache empireWideCache, ref AllSettlementsWindow.MergeTerritoriesCache attachTerritoryCache)
        {
            // Stored first because IsListed reads currentMode rather than taking listMode as an
            // argument.
            this.currentMode = listMode;
            // Snapshot index of the settlement named by the merge cache; it is used only in
            // MergeTerritories mode.
            int currentSettlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(attachTerritoryCache.SettlementGuid);
            int numberOfSettlements = 0;
            int numberOfLocalSettlements = Snapshots.AllSettlementsWindowSnapshot.PresentationData.LocalSettlementInfoLength;
            for (int localSettlementIndex = 0; localSettlementIndex < numberOfLocalSettlements; localSettlementIndex++)
            {
                ref AdvancedSettlementInfo currentInfo = ref Snapshots.AllSettlementsWindowSnapshot.PresentationData.LocalSettlementInfo[localSettlementIndex];
                if (this.IsListed(mode, ref currentInfo, localSettlementIndex))
                {
                    int itemIndex = -1;
                    // Reuse works in place: positions before numberOfSettlements hold rows already
                    // placed in this pass, so the search starts after them; a matched row's old
                    // slot is nulled and the row is inserted at the end of the placed part.
                    // Example: old list [A,B,C], now listing B and D; B is found at 1, giving
                    // [B,A,null,C]; D is not found from index 1, so a pooled row is inserted,
                    // giving [B,D,A,null,C]; releasing from 2 returns A and C and drops the null.
                    AllSettlementsWindow_SettlementItem item = this.GetOrCreateSettlementItem(ref currentInfo, numberOfSettlements, ref itemIndex);
                    if (itemIndex >= 0)
                    {
                        currentSettlementItems[itemIndex] = null;
                    }
                    switch (mode)
                    {
                        case AllSettlementsWindow.Mode.Listing:
                            item.Refresh(ref currentInfo);
                            break;
                        case AllSettlementsWindow.Mode.EmpireWide:
                            item.Refresh(ref currentInfo, ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[empireWideCache.PoolIndex], Snapshots.AllSettlementsWindowSnapshot.PresentationData.EmpireWideConstructionFailureFlagsPerSettlement[localSettlementIndex]);
                            break;
                        case AllSettlementsWindow.Mode.MergeTerritories:
                            // IsListed accepts a settlement in this mode only if its index is
                            // among AdjacentSettlementInfoIndices, so mergeTerritoryIndex is not
                            // -1 here.
                            int mergeTerritoryIndex = Array.IndexOf(Snapshots.AllSettlementsWindowSnapshot.PresentationData.AdjacentSettlementInfoIndices, localSettlementIndex);
                            item.Refresh(ref currentInfo, ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[currentSettlementIndex], ref Snapshots.AllSettlementsWindowSnapshot.PresentationData.MergeAdjacentTerritoryInfo[mergeTerritoryIndex]);
                            break;
                    }
                    this.currentSettlementItems.Insert(numberOfSettlements++, item);
                }
            }
            // Every entry from numberOfSettlements on is either a null left by reuse or a row that
            // is no longer listed.
            this.ReleaseSettlementItems(numberOfSettlements);
            // Sorting comes after the release, so the list holds no nulls when the comparer runs.
            this.SortSettlementItems();
            this.RefreshStampTags(mode);
        }

        public void Clear()
        {
            base.Hide(true);
            // Count serves as the no-mode value; the next Refresh sets a real mode before IsListed
            // reads it, and IsListed logs an error for Count.
            this.currentMode = AllSettlementsWindow_SettlementsList.Mode.Count;
            this.ReleaseSettlementItems(0);
        }

        public void ResetItems()
        {
            // Only rows in currentSettlementItems are reset.
            for (int index = 0, length = currentSettlementItems.Count; index < length; index++)
            {
                currentSettlementItems[index].Reset();
            }
        }

        int IComparer<AllSettlementsWindow_SettlementItem>.Compare(AllSettlementsWindow_SettlementItem lhs, AllSettlementsWindow_SettlementItem rhs)
        {
            // A sort with no comparer, None included, logs a warning on every comparison and gives
            // 0, leaving the order to the guid tie-break.
            if (SettlementItemComparersPerSort[(int)this.currentSort] == null)
            {
                Diagnostics.LogWarning($"Not implemented {this.currentSort}");
            }
            int result = SettlementItemComparersPerSort[(int)this.currentSort]?.Invoke(lhs, rhs) ?? 0;
            if (result == 0)
            {
                // Ties are broken by settlement guid, so rows with equal values get the same order
                // on every refresh.
                result = lhs.Cache.SettlementGuid.CompareTo(rhs.Cache.SettlementGuid);
            }
            if (this.descendingToggle.State)
            {
                // The negation comes after the tie-break and flips the guid order too, so
                // descending is the exact reverse of ascending.
                result *= -1;
            }
            return result;
        }

        protected override void Load()
        {
            // Child elements are loaded before base.Load, and the pool is set up afterwards with
            // callbacks that load and unload each pooled row.
            this.settlementItemsGroup.LoadIfNecessary();
            this.settlementItemSample.LoadIfNecessary();
            this.descendingToggle.LoadIfNecessary();

            base.Load();
            this.settlementItemPool.Load(this.settlementItemsGroup, this.settlementItemSample, LoadSettlementItem, UnloadSettlementItem);
            this.descendingToggle.Switch += this.DescendingToggle_Switch;
        }

        protected override void Unload()
        {
            // Teardown reverses Load: the handler is removed and the pool unloaded before
            // base.Unload.
            this.descendingToggle.Switch -= this.DescendingToggle_Switch;
            this.settlementItemPool.Unload();
            base.Unload();
        }

        private static void LoadSettlementItem(AllSettlementsWindow_SettlementItem item)
        {
            // Runs for each row the pool creates: the row is loaded, post-loaded and then hidden
            // until used.
            item.LoadIfNecessary();

            item.PostLoad();
            item.UITransform.VisibleSelf = false;
        }

        private static void UnloadSettlementItem(AllSettlementsWindow_SettlementItem item)
        {
            item.PreUnload();
        }

        private bool IsListed(AllSettlementsWindow.Mode mode, ref AdvancedSettlementInfo currentInfo, int currentInfoIndex)
        {
            // Outposts covers foundations, inactive settlements, quarters and extension districts;
            // any other currentMode, Count included, logs an error and lists nothing.
            bool isListed = false;
            switch (this.currentMode)
            {
                case AllSettlementsWindow_SettlementsList.Mode.Cities:
                    isListed = (currentInfo.SettlementStatus == SettlementStatuses.City);
                    break;
                case AllSettlementsWindow_SettlementsList.Mode.Outposts:
                    isListed = (currentInfo.SettlementStatus == SettlementStatuses.Foundation ||
                                currentInfo.SettlementStatus == SettlementStatuses.Inactive ||
                                currentInfo.SettlementStatus == SettlementStatuses.Quarter ||
                                currentInfo.SettlementStatus == SettlementStatuses.ExtensionDistrict);
                    break;
                default:
                    Diagnostics.LogError($"Unhandled '{this.currentMode}'");
                    break;
            }
            if (!isListed)
            {
                return false;
            }
            if (mode == AllSettlementsWindow.Mode.MergeTerritories)
            {
                // In merge mode a settlement is listed only if its snapshot index appears among
                // the adjacent settlement indices.
                return Array.IndexOf(Snapshots.AllSettlementsWindowSnapshot.PresentationData.AdjacentSettlementInfoIndices, currentInfoIndex) >= 0;
            }
            return true;
        }

        private AllSettlementsWindow_SettlementItem GetOrCreateSettlementItem(ref AdvancedSettlementInfo currentInfo, int numberOfSettlements, ref int itemIndex)
        {
            AllSettlementsWindow_SettlementItem settlementItem = null;
            // The search starts at numberOfSettlements, so a row already placed in this pass is
            // never matched twice; on a miss itemIndex is -1 and a pooled row is bound to the
            // info.
            itemIndex = IndexOfSettlementItem((Simulation.SimulationEntityGUID)currentInfo.SimulationEntityGUID, numberOfSettlements);
            if (itemIndex >= 0)
            {
                settlementItem = currentSettlementItems[itemIndex];
            }
            else
            {
                settlementItem = this.settlementItemPool.GetOrCreateItem(false);
                settlementItem.Bind(ref currentInfo);
            }
            return settlementItem;
        }

        private int IndexOfSettlementItem(Simulation.SimulationEntityGUID settlementGuid, int startingIndex = 0)
        {
            int numberOfSettlements = currentSettlementItems.Count;
            for (int i = startingIndex; i < numberOfSettlements; i++)
            {
                AllSettlementsWindow_SettlementItem settlementItem = currentSettlementItems[i];
                // Skips the null slots that reuse leaves behind during Refresh.
                if (settlementItem != null && settlementGuid == settlementItem.Cache.SettlementGuid)
                {
                    return i;
                }
            }
            return -1;
        }

        private void ReleaseSettlementItems(int startingIndex = 0)
        {
            int numberOfSettlements = currentSettlementItems.Count;
            for (int index = startingIndex; index < numberOfSettlements; index++)
            {
                AllSettlementsWindow_SettlementItem settlementItem = currentSettlementItems[index];
                if (settlementItem != null)
                {
                    settlementItem.Unbind();
                    settlementItemPool.ReleaseItem(settlementItem);
                }
            }
            // Removes the released rows and any null slots, leaving exactly startingIndex entries.
            currentSettlementItems.RemoveRange(startingIndex, numberOfSettlements - startingIndex);
        }

        private void SortSettlementItems()
        {
            currentSettlementItems.Sort(this);
            for (int index = 0, length = currentSettlementItems.Count; index < length; index++)
            {
                // Sibling order is set to match the sorted list so rows appear on screen in sort
                // order.
                currentSettlementItems[index].transform.SetSiblingIndex(index);
            }
        }

        private void RefreshStampTags(AllSettlementsWindow.Mode mode)
        {
            // The lambda captures mode, so the tagger adds the empire-wide tag only when refreshed
            // for EmpireWide mode.
            StampUtils.CustomTagger customTagger = new StampUtils.CustomTagger((ref UIStamp stamp) => this.SettlementList_Tagger(ref stamp, mode));
            StampUtils.RefreshTagsIfLoaded(ref Stamp, customTagger);
        }

        private void SettlementList_Tagger(ref UIStamp stamp, AllSettlementsWindow.Mode mode)
        {
            if (mode == AllSettlementsWindow.Mode.EmpireWide)
            {
                stamp.AddTag(HelpLayerTags.EmpireWideTag);
            }
        }

        private void SortItem_Switch(Sort sort)
        {
            // A new sort keeps the current direction.
            this.SetSort(sort, this.descendingToggle.State);
        }

        private void DescendingToggle_Switch(IUIToggle source, bool state)
        {
            // A direction change keeps the current sort.
            this.SetSort(currentSort, state);
        }
    }
}
