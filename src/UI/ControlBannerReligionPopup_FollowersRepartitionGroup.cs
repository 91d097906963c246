/*
 * Builds the list of religion rows in a religion popup, one row per religion with followers in the
 * local empire, plus the local empire's own religion even when its count is zero. Each row shows
 * that religion's share of the total. Refresh reads the follower counts, reuses rows already on
 * screen or takes new ones from a pool, then sorts and lays them out in one or two columns and
 * computes PreferredHeight from the row count. When a single religion holds every follower, all
 * rows are released and a unanimity sentence replaces the table. The list currentRepartitionItems
 * is the shared state: its order is the display order, and null slots mark rows that are being
 * moved during a refresh. Load has to run before Refresh, because it sets the row height and the
 * pool.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ControlBannerReligionPopup_FollowersRepartitionGroup : UIComponent
    {
        /// <summary>
        /// Up to this many rows fit in one column; one more row switches the layout to two columns.
        /// </summary>
        [SerializeField]
        int maxNumberOfItemsPerColumn = 5;

        [SerializeField]
        float oneColumnWidth = 196f;

        [SerializeField]
        float twoColumnsWidth = 156f;

        [SerializeField]
        UILabel unanimityLabel;

        [SerializeField]
        ControlBannerReligionPopup_FollowersRepartitionItem repartitionItemSample;

        [SerializeField]
        UITable2D repartitionItemsTable;

        /// <summary>
        /// Height of the sample row, read in Load; it stays -1 until Load has run.
        /// </summary>
        float heightPerItem = -1f;

        /// <summary>
        /// Rows currently shown, in display order; slots briefly hold null while
        /// RefreshCurrentItemsList moves rows that are being reused.
        /// </summary>
        List<ControlBannerReligionPopup_FollowersRepartitionItem> currentRepartitionItems = new List<ControlBannerReligionPopup_FollowersRepartitionItem>();

        Pool<ControlBannerReligionPopup_FollowersRepartitionItem> repartitionItemPool;

        public bool CanBeShown { get; private set; }

        public float PreferredHeight { get; private set; }

        public void Refresh()
        {
            int followersCountTotal = Snapshots.ReligionUISnapshot.PresentationData.LocalEmpireFollowersCountTotal;
            // With no followers there is no share to compute, since every ratio would divide by
            // zero, so the group hides itself, releases all rows and reports that it can't be
            // shown.
            if (followersCountTotal == 0)
            {
                CanBeShown = false;
                this.UITransform.VisibleSelf = false;
                Clear();
                return;
            }

            this.RefreshCurrentItemsList(followersCountTotal);

            // Sorting is skipped when the unanimity branch has released every row.
            if (currentRepartitionItems.Count > 0)
            {
                this.SortCurrentItems();
            }
            // PreferredHeight depends on the final row count, so it is computed last.
            this.UpdatePreferredHeight();

            CanBeShown = true;
        }
        public void Clear()
        {
            ReleaseRepartitionItems();
            PreferredHeight = 0f;
        }
        /// <summary>
        /// The table and sample are loaded before base.Load; the sample's height then serves as the
        /// fixed height of every row, and the pool is built from the table and the sample.
        /// </summary>
        protected override void Load()
        {
            repartitionItemsTable.LoadIfNecessary();
            repartitionItemSample.LoadIfNecessary();
            base.Load();
            heightPerItem = repartitionItemSample.UITransform.Height;

            repartitionItemPool.Load(repartitionItemsTable, repartitionItemSample);
        }

        protected override void Unload()
        {
            repartitionItemPool.Unload();
            base.Unload();
        }
        /// <summary>
        /// Orders rows by descending follower ratio and breaks ties by ascending religion index, so
        /// equal shares keep a stable order; e.g. ratios 0.4 (index 3), 0.4 (index 1) and 0.2
        /// (index 0) sort as index 1, index 3, index 0.
        /// </summary>
        private static int SortItems(ControlBannerReligionPopup_FollowersRepartitionItem lhs, ControlBannerReligionPopup_FollowersRepartitionItem rhs)
        {
            int ratioSorting = -lhs.Ratio.CompareTo(rhs.Ratio);
            if (ratioSorting == 0)
            {
                return lhs.ReligionIndex.CompareTo(rhs.ReligionIndex);
            }
            else
            {
                return ratioSorting;
            }
        }
        /// <summary>
        /// Rebuilds currentRepartitionItems in religion-index order: the first parsedItemIndex
        /// slots hold rows already placed in this pass, and everything after them is left over from
        /// the previous refresh.
        /// </summary>
        private void RefreshCurrentItemsList(int totalFollowersCount)
        {
            var religionInterop = Snapshots.ReligionSnapshot.PresentationData;

            int localReligionIndex = religionInterop.Local.ReligionIndex;
            int religionCount = religionInterop.ReligionInfo.Length;

            // Parsing all religions
            int parsedItemIndex = 0;
            // Stays -1 unless one religion holds every follower.
            int unanimousReligionIndex = -1;
            for (int i = 0; i < religionCount; ++i)
            {
                // Zero counts are skipped, except for the local empire's religion, which keeps a
                // row.
                int repartitionCount = Snapshots.ReligionUISnapshot.PresentationData.LocalEmpireFollowersCountPerReligion[i];
                //  Ignoring religion without repartition to keep it simple
                if (repartitionCount <= 0 && i != localReligionIndex)
                {
                    continue;
                }

                // Stopping the refresh and showing the unanimity label as soon as we find one religion with full repartition.
                if (repartitionCount == totalFollowersCount)
                {
                    // Rows already placed in this pass stay in the list for now; they are released
                    // below because parsedItemIndex is reset to 0.
                    unanimousReligionIndex = i;
                    break;
                }

                // Recycling or creating and pooling an item
                ControlBannerReligionPopup_FollowersRepartitionItem item = null;
                // The search covers only the leftover part of the list, from parsedItemIndex on,
                // so a row placed earlier in this pass is never taken twice; the slot it came from
                // is set to null so that ReleaseRepartitionItems skips it.
                int repartitionItemIndex = IndexOfRepartitionItem(i, parsedItemIndex);
                if (repartitionItemIndex >= 0)
                {
                    item = currentRepartitionItems[repartitionItemIndex];
                    currentRepartitionItems[repartitionItemIndex] = null;
                }
                else
                {
                    // No leftover row exists for this religion, so a pooled row is taken and bound
                    // to the religion index.
                    item = repartitionItemPool.GetOrCreateItem();
                    item.Bind(i);
                }

                // The share is passed as a fraction; e.g. 30 of 120 followers gives 0.25.
                item.Refresh((float)repartitionCount / (float)totalFollowersCount);

                // Adding the item and incrementing the total count for that religion
                currentRepartitionItems.Insert(parsedItemIndex, item);
                // The Insert above pushes the leftover rows one slot to the right, so they stay
                // after the rows placed in this pass.
                parsedItemIndex++;
            }

            bool showRepartition = unanimousReligionIndex < 0;
            unanimityLabel.UITransform.VisibleSelf = !showRepartition;
            repartitionItemsTable.UITransform.VisibleSelf = showRepartition;
            // On unanimity, resetting parsedItemIndex drops every row, and the label names the
            // religion in its colour.
            if (showRepartition == false)
            {
                parsedItemIndex = 0;
                ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[unanimousReligionIndex];
                Color color = GameUtils.Religion.FindColor(ref religionInfo, ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo, EmpireColor.Secondary);
                unanimityLabel.Text = TextUtils.Localize("%ControlBannerReligionPopupRepartitionUnanimityDescription", religionInfo.Name.ToString().ColorizeText(color), false);
            }

            // Releases the leftover rows and trims the list to exactly the rows placed in this
            // pass.
            ReleaseRepartitionItems(parsedItemIndex);
        }
        /// <summary>
        /// Sorts the rows, moves the local empire's row to the front, then orders the rows for one
        /// or two columns, applies that order to the table's children and sets each row's width.
        /// </summary>
        private void SortCurrentItems()
        {
            currentRepartitionItems.Sort(SortItems);

            // Removing and reinserting first the local empire item
            float rightAnchor = -1f;

            // RefreshCurrentItemsList keeps a row for the local religion even at zero followers,
            // so that row can be placed first whatever its share.
            if (Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex >= 0)
            {
                int localEmpireItemIndex = IndexOfRepartitionItem(Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex);
                var localEmpireItem = currentRepartitionItems[localEmpireItemIndex];
                currentRepartitionItems.RemoveAt(localEmpireItemIndex);
                currentRepartitionItems.Insert(0, localEmpireItem);
            }

            // Disabling the table order and refreshing the children after their reparenting (from the original pool)
            repartitionItemsTable.enabled = false;

            int count = currentRepartitionItems.Count;
            if (count <= this.maxNumberOfItemsPerColumn)
            {
                repartitionItemsTable.FixedLinesCount = 1;
                rightAnchor = oneColumnWidth;
            }
            else
            {
                // Interleaves the first half of the list with the second half, so that consecutive
                // rows alternate between the halves; with six rows a0..a5 the loop yields a0 a3 a1
                // a4 a2 a5, and the local row stays first.
                int columnIndex = count / 2;

                for(int i = 0; i < columnIndex; ++i)
                {
                    int thisItemIndex = columnIndex + i;
                    var thisItem = currentRepartitionItems[thisItemIndex];

                    currentRepartitionItems.RemoveAt(thisItemIndex);
                    currentRepartitionItems.Insert(2 * i + 1, thisItem);
                }

                repartitionItemsTable.FixedLinesCount = 2;
                rightAnchor = twoColumnsWidth;
            }

            // Sibling order mirrors the list, so the table shows the rows in this order once it is
            // re-enabled.
            for (int i = 0; i < count; ++i)
            {
                currentRepartitionItems[i].transform.SetSiblingIndex(i);
                currentRepartitionItems[i].UITransform.Width = rightAnchor;
            }

            repartitionItemsTable.enabled = true;
        }
        /// <summary>
        /// Height is the table's offset, plus two vertical margins, plus the lines of rows and the
        /// gaps between them.
        /// </summary>
        private void UpdatePreferredHeight()
        {
            if (currentRepartitionItems.Count > 0)
            {
                // Initializing by the header margin
                PreferredHeight = repartitionItemsTable.UITransform.Y + 2 * repartitionItemsTable.VerticalMargin;

                int count = currentRepartitionItems.Count;
                // e.g. 7 rows exceed 5, which gives 7/2 + 7%2 = 4 lines and 3 gaps; 4 rows stay as
                // 4 lines in a single column.
                int linesCount = count > maxNumberOfItemsPerColumn ? count / 2 + count % 2 : count;

                PreferredHeight += (linesCount * heightPerItem) + ((linesCount - 1) * repartitionItemsTable.VerticalSpacing);
            }
            else
            {
                // Unanimity
                PreferredHeight = unanimityLabel.UITransform.Y + unanimityLabel.TextHeightWithMargins;
            }
        }
        /// <summary>
        /// Null slots belong to rows already reused elsewhere in the list, so only non-null rows
        /// are unbound and returned to the pool before the range from startIndex to the end is
        /// removed; the default 0 clears everything.
        /// </summary>
        private void ReleaseRepartitionItems(int startIndex = 0)
        {
            int count = currentRepartitionItems.Count;

            for(int i = startIndex; i < count; ++i)
            {
                var item = currentRepartitionItems[i];
                if(item != null)
                {
                    item.Unbind();
                    repartitionItemPool.ReleaseItem(item);
                }
            }

            currentRepartitionItems.RemoveRange(startIndex, count - startIndex);
        }
        /// <summary>
        /// Linear search from startIndex that skips null slots; it returns -1 when no row carries
        /// the religion index.
        /// </summary>
        private int IndexOfRepartitionItem(int religionIndex, int startIndex = 0)
        {
            int count = currentRepartitionItems.Count;

            for (int i = startIndex; i < count; ++i)
            {
                var item = currentRepartitionItems[i];

                if (item != null && item.ReligionIndex == religionIndex)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
