/*
 * Shows a collapsible group with a total loss count and a table of item widgets, built from data
 * of type TData. Refresh first asks the subclass to tally losses with ComputeItemLosses. It then
 * writes the total labels and collapses the group at once if nothing was lost. Next it asks the
 * subclass to rebuild currentItems with RefreshItems, and finally syncs the expand toggle.
 * Subclasses reuse items through IndexOfAftermathBreakdownItem and hand leftovers back to
 * itemsPool through ReleaseAftermathBreakdownItems. Expand calls back into the BreakdownSide
 * stored by PostLoad, so PostLoad has to run before any expand or collapse.
 */
using System;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class BombardmentAftermathScreen_AbstractBreakdownGroup<TData> : UIComponent
        where TData : struct
    {
        /// <summary>
        /// Set up in Load with itemsTable, itemPrefab and the per-item load and unload callbacks.
        /// Items taken from it are tracked in currentItems and go back to it through
        /// ReleaseAftermathBreakdownItems.
        /// </summary>
        protected Helpers.Pool<AbstractAftermathBreakdownItem> itemsPool;

        [SerializeField]
        private UILabel totalLossesCountLabel;
        [SerializeField]
        private UILabel totalLossesLabel;
        [SerializeField]
        private UIToggle expandToggle;
        [SerializeField]
        private UITooltip expandToggleTooltip;

        [SerializeField]
        private UIShowable itemsGroupShowable;
        [SerializeField]
        private UITable2D itemsTable;
        [SerializeField]
        private PrefabReference itemPrefab;

        /// <summary>
        /// Set by Bind and reset to None by Unbind. It picks the UIMapper whose Title formats the
        /// total losses label.
        /// </summary>
        [NonSerialized]
        private AftermathBreakdownGroupType aftermathBreakdownGroupType;
        private BombardmentAftermathScreen_BreakdownSide breakdownSide;

        /// <summary>
        /// Items in display order. While a subclass rebuilds the list, reused slots are set to null
        /// for a while, so the search and release helpers skip null entries.
        /// </summary>
        protected List<AbstractAftermathBreakdownItem> currentItems = new List<AbstractAftermathBreakdownItem>();


        public bool IsExpanded { get { return this.itemsGroupShowable.Shown; } }
        public int NumberOfItems { get { return this.currentItems.Count; } }


        /// <summary>
        /// Fills the subclass's own per-key tallies and returns the total. Refresh calls it before
        /// RefreshItems, which then reads those tallies.
        /// </summary>
        protected abstract int ComputeItemLosses(ref TData data);
        /// <summary>
        /// Must leave currentItems holding exactly the items to show, in order, with no null
        /// entries.
        /// </summary>
        protected abstract void RefreshItems(ref TData data);

        /// <summary>
        /// Expanding animates the height from its current value to the table's preferred height.
        /// Collapsing animates it down to 0.
        /// </summary>
        public void Expand(bool expand, bool instant = false)
        {
            if (expand)
            {
                // GetItemsGroupPreferredHeight reads currentItems[0], so an empty group returns
                // here. The toggle refreshes below are skipped as well.
                if (this.NumberOfItems <= 0)
                {
                    return;
                }

                float itemsGroupPreferredHeight = this.GetItemsGroupPreferredHeight();

                // The animation's start is set to the present height, so an expand that begins
                // partway through a collapse starts from where the group is now.
                IUIAnimationItem<float> animationItemHeight = this.itemsGroupShowable.ShowAnimator.FindItem<float>(ItemIdentifiers.Height, null);

                animationItemHeight.Min = this.itemsGroupShowable.UITransform.Height;
                animationItemHeight.Max = itemsGroupPreferredHeight;
            }
            else
            {
                IUIAnimationItem<float> animationItemHeight = this.itemsGroupShowable.HideAnimator.FindItem<float>(ItemIdentifiers.Height, null);

                animationItemHeight.Min = this.itemsGroupShowable.UITransform.Height;
                animationItemHeight.Max = 0;
            }

            // Plays the show or hide animation, or applies it immediately when instant is true.
            this.itemsGroupShowable.UpdateVisibility(expand, instant);

            this.RefreshExpandToggle();

            // The owner's expand-all toggle depends on the state of every group. breakdownSide is
            // only set once PostLoad has run.
            this.breakdownSide.RefreshExpandToggle();
        }

        public void PostLoad(BombardmentAftermathScreen_BreakdownSide breakdownSide)
        {
            this.breakdownSide = breakdownSide;

            // Pre-creates five items in the pool that Load set up.
            this.itemsPool.ReserveItems(5);
        }

        public void PreUnload()
        {
            // Every item is hidden, unbound and returned to the pool before the owner reference is
            // dropped.
            this.ReleaseAftermathBreakdownItems();

            this.breakdownSide = null;
        }

        public void Bind(AftermathBreakdownGroupType aftermathBreakdownGroupType)
        {
            this.aftermathBreakdownGroupType = aftermathBreakdownGroupType;
        }

        public void Unbind()
        {
            this.aftermathBreakdownGroupType = AftermathBreakdownGroupType.None;
        }

        public void Refresh(ref TData data)
        {
            int totalItemLosses = this.ComputeItemLosses(ref data);

            this.RefreshTotalLossesLabel(totalItemLosses);

            // An empty group is collapsed instantly so it does not stay open over an empty table.
            // This runs before RefreshItems changes currentItems.
            if (totalItemLosses <= 0 && this.IsExpanded)
            {
                this.Expand(false, true);
            }

            this.RefreshItems(ref data);

            this.RefreshExpandToggle();
        }

        /// <summary>
        /// The toggle and table are loaded before base.Load. The switch handler and the pool are
        /// attached afterwards, and Unload undoes them in reverse order.
        /// </summary>
        protected override void Load()
        {
            this.expandToggle.LoadIfNecessary();
            this.itemsTable.LoadIfNecessary();

            base.Load();

            this.expandToggle.Switch += this.ExpandToggle_Switch;

            this.itemsPool.Load(this.itemsTable, this.itemPrefab, this.LoadAftermathBreakdownItem, this.UnloadAftermathBreakdownItem);
        }

        protected override void Unload()
        {
            this.itemsPool.Unload();

            this.expandToggle.Switch -= this.ExpandToggle_Switch;

            base.Unload();
        }


        /// <summary>
        /// The mapper title is localized with the total passed as both a string and a float
        /// parameter. Without a mapper, error text names the enum type and value. The count label
        /// shows the raw number either way.
        /// </summary>
        private void RefreshTotalLossesLabel(int totalLosses)
        {
            Cyrotor.UI.UIMapper breakdownGroupUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.aftermathBreakdownGroupType);

            if (breakdownGroupUIMapper != null)
            {
                LocalizedStringParameter localizedStringParameter = new LocalizedStringParameter()
                {
                    StringValue = totalLosses.ToString(),
                    FloatValue = totalLosses
                };

                this.totalLossesLabel.Text = Utils.TextUtils.Localize(breakdownGroupUIMapper.Title, ref localizedStringParameter);
            }
            else
            {
                this.totalLossesLabel.Text = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for {0} value: '{1}'.",
                                                                 this.aftermathBreakdownGroupType.GetType(),
                                                                 this.aftermathBreakdownGroupType));
            }

            this.totalLossesCountLabel.Text = totalLosses.ToString();
        }

        private void RefreshExpandToggle()
        {
            // The toggle can only be used when there are items. Its tooltip and state follow
            // whether the items group is shown.
            this.expandToggle.UITransform.InteractiveSelf = this.currentItems.Count > 0;

            bool isExpanded = this.itemsGroupShowable.Shown;

            this.expandToggleTooltip.Message = isExpanded ? "%AftermathBreakdownGroupReduceTitle" : "%AftermathBreakdownGroupExpandTitle";
            this.expandToggle.State = isExpanded;
        }

        /// <summary>
        /// The number of rows is items divided by FixedLinesCount, rounded up, and every row is
        /// taken to be as tall as the first item. Example: 7 items, FixedLinesCount 3, item height
        /// 40, spacing 4, margin 8 gives 3 rows and 3*40 + 2*4 + 2*8 = 144.
        /// </summary>
        private float GetItemsGroupPreferredHeight()
        {
            int itemsCount = this.currentItems.Count;

            int linesCount = itemsCount / this.itemsTable.FixedLinesCount;

            if (itemsCount % this.itemsTable.FixedLinesCount > 0)
            {
                linesCount++;
            }

            return linesCount * this.currentItems[0].UITransform.Height + (linesCount - 1) * this.itemsTable.VerticalSpacing + 2 * this.itemsTable.VerticalMargin;
        }

        /// <summary>
        /// A linear search from startingIndex that skips null slots. It returns -1 when no item is
        /// bound to the name.
        /// </summary>
        protected int IndexOfAftermathBreakdownItem(StaticString name, int startingIndex = 0)
        {
            int itemsCount = this.currentItems.Count;

            for (int i = startingIndex; i < itemsCount; i++)
            {
                AbstractAftermathBreakdownItem item = this.currentItems[i];

                if (item != null && item.IsBoundTo(name))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each non-null item from startingIndex on is hidden, unbound and returned to the pool.
        /// The whole tail is then cut, null slots included. With startingIndex equal to Count
        /// nothing is removed.
        /// </summary>
        protected void ReleaseAftermathBreakdownItems(int startingIndex = 0)
        {
            int itemsCount = this.currentItems.Count;

            for (int i = startingIndex; i < itemsCount; i++)
            {
                AbstractAftermathBreakdownItem item = this.currentItems[i];

                if (item != null)
                {
                    item.UITransform.VisibleSelf = false;
                    item.Unbind();

                    this.itemsPool.ReleaseItem(this.currentItems[i]);
                }
            }

            this.currentItems.RemoveRange(startingIndex, itemsCount - startingIndex);
        }

        /// <summary>
        /// Newly created pool items are loaded and start hidden.
        /// </summary>
        private void LoadAftermathBreakdownItem(AbstractAftermathBreakdownItem item)
        {
            item.LoadIfNecessary();
            item.UITransform.VisibleSelf = false;
        }

        private void UnloadAftermathBreakdownItem(AbstractAftermathBreakdownItem item)
        {
        }

        /// <summary>
        /// A user click expands or collapses with animation, because instant is left false.
        /// </summary>
        private void ExpandToggle_Switch(IUIToggle toggle, bool state)
        {
            this.Expand(state);
        }
    }
}
