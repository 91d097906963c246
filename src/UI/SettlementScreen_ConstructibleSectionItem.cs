/*
 * Shows one constructible section as a header (icon, title with tooltip, expand toggle) above a
 * collapsible scrollview of pooled available-construction items laid out in a 2D table. Load
 * subscribes to the scrollview's size and visibility events and to the toggle, PostLoad links the
 * item pool to the table, and PreUnload undoes both. Bind sets the header data and opens the
 * scrollview instantly, and Refresh reconciles the shown items with a new info list, reusing items
 * that are already bound to the same definition. Whenever the item count or item size changes, the
 * scrollview height is recomputed from the table geometry and written into the show and hide
 * animators, so expanding animates to the right height.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
    public class SettlementScreen_ConstructibleSectionItem : UIComponent {
        #region Inspector

        [Header("Header")]
        [SerializeField] private UIImage icon = null;
        [SerializeField] private UILabel title = null;
        [SerializeField] private UITooltip titleTooltip = null;

        [SerializeField] private UIToggle expandToggle = null;
        [SerializeField] private UITooltip expandToggleTooltip = null;

        [Header("AvailableConstructions Layout")]
        [SerializeField] private UIShowable availableConstructionsScrollviewShowable = null;
        [SerializeField] private PrefabReference availableConstructionItemPrefab = null;
        [SerializeField] private UITable2D availableConstructionItemsTable = null;
        [SerializeField] private UIParentResizer itemsTableParentResizer = null;

        #endregion

        #region Fields

        /// <summary>
        /// Shared tooltip data: Bind sets the description, Refresh sets the title, and Unbind
        /// clears it.
        /// </summary>
        [System.NonSerialized] private TitleAndDescription titleTooltipTarget = new TitleAndDescription();

        /// <summary>
        /// Loaded in PostLoad with the table as parent and LoadConstructionQueueItem as the
        /// creation callback, and unloaded in PreUnload.
        /// </summary>
        private Pool<AvailableConstructionItem> availableConstructionItemPool;
        /// <summary>
        /// Holds the items in the same order as the data and as their sibling order in the table;
        /// during a refresh a reused item's old slot briefly holds null.
        /// </summary>
        private System.Collections.Generic.List<AvailableConstructionItem> availableConstructionItems = new System.Collections.Generic.List<AvailableConstructionItem>();

        private ISettlementScreen settlementScreen = null;
        private SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel = null;
        private ConstructibleSectionUIMapper constructibleSectionUIMapper = null;

        #endregion Fields

        #region Properties

        public ConstructibleSection ConstructibleSection { get; private set; }
        public bool IsExpanded { get { return this.availableConstructionsScrollviewShowable.Shown; } }

        #endregion Properties

        #region Public API

        /// <summary>
        /// Syncs the toggle afterwards so its state and tooltip match the scrollview even when
        /// expansion is not triggered by the toggle.
        /// </summary>
        public void ExpandAvailableConstructionScrollview(bool expand, bool instant = false) {
            this.availableConstructionsScrollviewShowable.UpdateVisibility(expand, instant);
            this.RefreshExpandToggle();
        }

        public void ChangeViewingMode(SettlementScreen_AvailableConstructionsPanel.ViewingMode viewingMode, bool instant = false) {
            // While the table is disabled, the scrollview size handler ignores changes; the table
            // is re-enabled only after all items have switched and the new height is set.
            this.availableConstructionItemsTable.enabled = false;

            int availableConstructionItemCount = this.availableConstructionItems.Count;
            for (int availableConstructedItemIndex = 0; availableConstructedItemIndex < availableConstructionItemCount; ++availableConstructedItemIndex) {
                this.availableConstructionItems[availableConstructedItemIndex].ChangeViewingMode(viewingMode, instant);
            }

            // A mode change can change the items' wanted size, so the animation height is
            // recomputed from the first item.
            this.SetAnimationHeight(this.GetScrollviewPreferredHeight());
            this.availableConstructionItemsTable.enabled = true;
        }

        /// <summary>
        /// Must run after Load and before any Refresh, because Refresh takes items from the pool;
        /// ten items are created up front, each loaded and hidden by the callback.
        /// </summary>
        public void PostLoad(SettlementScreen_AvailableConstructionsPanel settlementScreenAvailableConstructionsPanel, ISettlementScreen settlementScreen) {
            this.availableConstructionItemsTable.enabled = false;

            this.availableConstructionsPanel = settlementScreenAvailableConstructionsPanel;
            this.settlementScreen = settlementScreen;

            this.availableConstructionItemPool.Load(this.availableConstructionItemsTable, this.availableConstructionItemPrefab, this.LoadConstructionQueueItem);
            this.availableConstructionItemPool.ReserveItems(10);

            this.availableConstructionItemsTable.enabled = true;
        }

        /// <summary>
        /// Releases every item to the pool before unloading it, so no pooled item stays bound or
        /// visible.
        /// </summary>
        public void PreUnload() {
            this.availableConstructionsPanel = null;
            this.settlementScreen = null;

            this.ReleaseAvailableConstructionItems();
            this.availableConstructionItemPool.Unload();
        }

        /// <summary>
        /// A missing mapper falls back to a white icon and an error description. The animation
        /// height comes from the current items, or 0 when there are none, and the scrollview then
        /// opens with no animation.
        /// </summary>
        public void Bind(ConstructibleSection constructibleSection) {
            this.ConstructibleSection = constructibleSection;

            this.constructibleSectionUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<ConstructibleSectionUIMapper>(constructibleSection);
            this.icon.Texture = this.constructibleSectionUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;

            var constructibleSectionString = constructibleSection.ToString();
            this.titleTooltipTarget.Description =
                this.constructibleSectionUIMapper?.Description
                ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + nameof(ConstructibleSection) + ": '" + constructibleSectionString + "'.");
            this.titleTooltipTarget.DebugInfo = nameof(ConstructibleSection) + ": '" + constructibleSectionString + "'.";
            this.titleTooltip.Bind(TooltipUtils.TitleAndDescription, this.titleTooltipTarget);

            this.SetAnimationHeight(this.GetScrollviewPreferredHeight());
            this.ExpandAvailableConstructionScrollview(true, true);
        }

        public void Unbind() {
            // Only the header data is reset here; items stay in place until Clear or PreUnload
            // releases them.
            this.ConstructibleSection = ConstructibleSection.None;
            this.constructibleSectionUIMapper = null;

            this.titleTooltip.Unbind(true);
            this.titleTooltipTarget.Clear();
        }

        public void Clear() {
            this.ReleaseAvailableConstructionItems();
        }

        /// <summary>
        /// The title is localized with the number of infos as its count argument, and the tooltip
        /// title copies the final label text, error text included.
        /// </summary>
        public void Refresh(ListOfStruct<Interop.AvailableConstructionInfo> availableConstructionInfos) {
            if (this.constructibleSectionUIMapper != null) {
                this.title.Text = Utils.TextUtils.Localize(this.constructibleSectionUIMapper.Title, availableConstructionInfos.Length);
            } else {
                this.title.Text = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
            this.titleTooltipTarget.Title = this.title.Text;

            this.RefreshAvailableConstructionItems(availableConstructionInfos);
            this.RefreshExpandToggle();
        }

        #endregion Public API

        #region Internals

        /// <summary>
        /// Children are loaded before base.Load and before their events are subscribed; Unload
        /// removes the same three handlers.
        /// </summary>
        protected override void Load() {
            this.availableConstructionsScrollviewShowable.LoadIfNecessary();
            this.availableConstructionItemsTable.LoadIfNecessary();
            this.expandToggle.LoadIfNecessary();

            base.Load();

            this.availableConstructionsScrollviewShowable.UITransform.PositionOrSizeChange += this.AvailableConstructionScrollviewShowable_PositionOrSizeChange;
            this.availableConstructionsScrollviewShowable.VisibilityChange += this.AvailableConstructionScrollviewShowable_VisibilityChange;
            this.expandToggle.Switch += this.ExpandToggle_Switch;
        }

        protected override void Unload() {
            this.availableConstructionsScrollviewShowable.UITransform.PositionOrSizeChange -= this.AvailableConstructionScrollviewShowable_PositionOrSizeChange;
            this.availableConstructionsScrollviewShowable.VisibilityChange -= this.AvailableConstructionScrollviewShowable_VisibilityChange;
            this.expandToggle.Switch -= this.ExpandToggle_Switch;

            base.Unload();
        }

        /// <summary>
        /// The tooltip offers "reduce" while expanded and "expand" while collapsed.
        /// </summary>
        private void RefreshExpandToggle() {
            this.expandToggleTooltip.Message = this.IsExpanded ? "%ConstructibleSectionItemReduceTitle" : "%ConstructibleSectionItemExpandTitle";
            this.expandToggle.State = this.IsExpanded;
        }

        /// <summary>
        /// Entries before the cursor are already in their final order. For each info, an existing
        /// item bound to the same definition is searched for from the cursor onward; if one is
        /// found its old slot is set to null, otherwise a pooled item is bound and shown. The item
        /// is then inserted at the cursor. For example, items [A,B,C] and new data [C,A] give
        /// [C,A,B,null,null], then cut back to [C,A] with B released.
        /// </summary>
        private void RefreshAvailableConstructionItems(ListOfStruct<Interop.AvailableConstructionInfo> filteredAvailableConstructionInfo) {
            this.availableConstructionItemsTable.enabled = false;

            var previousHeight = this.GetScrollviewPreferredHeight();

            int newAvailableConstructionCount = (filteredAvailableConstructionInfo != null) ? filteredAvailableConstructionInfo.Length : 0;
            int availableConstructionItemCursor = 0;
            for (int filteredAvailableConstructionIndex = 0; filteredAvailableConstructionIndex < newAvailableConstructionCount; ++filteredAvailableConstructionIndex) {
                // Taken by ref so the struct is not copied when passed to Refresh or Bind.
                ref Interop.AvailableConstructionInfo availableConstructionInfo = ref filteredAvailableConstructionInfo.Data[filteredAvailableConstructionIndex];

                AvailableConstructionItem availableConstructionItem = null;
                int availableConstructionItemIndex = this.IndexOfAvailableConstructionItem(availableConstructionInfo.ConstructibleDefinitionName, availableConstructionItemCursor);
                if (availableConstructionItemIndex >= 0) {
                    availableConstructionItem = this.availableConstructionItems[availableConstructionItemIndex];
                    this.availableConstructionItems[availableConstructionItemIndex] = null;
                    availableConstructionItem.Refresh(ref availableConstructionInfo);
                } else {
                    availableConstructionItem = this.availableConstructionItemPool.GetOrCreateItem();
                    availableConstructionItem.Bind(ref availableConstructionInfo, this.availableConstructionsPanel, this.settlementScreen);
                    availableConstructionItem.UITransform.VisibleSelf = true;
                }
                // Keeps the transform order in line with the list so the table lays items out in
                // data order.
                availableConstructionItem.transform.SetSiblingIndex(availableConstructionItemCursor);
                this.availableConstructionItems.Insert(availableConstructionItemCursor++, availableConstructionItem);
            }

            // Everything past the cursor is stale (unmatched items or null slots) and is released.
            this.ReleaseAvailableConstructionItems(availableConstructionItemCursor);

            this.availableConstructionItemsTable.enabled = true;

            var newHeight = this.GetScrollviewPreferredHeight();
            // When the height changes and the view is open, it is hidden instantly and shown again
            // with animation, so it animates to the new height.
            if (!Mathf.Approximately(previousHeight, newHeight)) {
                this.SetAnimationHeight(this.GetScrollviewPreferredHeight());

                if (this.IsExpanded) {
                    this.ExpandAvailableConstructionScrollview(false, true);
                    this.ExpandAvailableConstructionScrollview(true, false);
                }
            }
        }

        /// <summary>
        /// Null slots left by reused items are skipped by the null-conditional check.
        /// </summary>
        private int IndexOfAvailableConstructionItem(StaticString constructibleDefinitionName, int startingIndex) {
            var availableConstructionItemCount = this.availableConstructionItems.Count;
            for (int availableConstructionItemIndex = startingIndex; availableConstructionItemIndex < availableConstructionItemCount; ++availableConstructionItemIndex) {
                if (this.availableConstructionItems[availableConstructionItemIndex]?.IsBoundTo(constructibleDefinitionName) == true) {
                    return availableConstructionItemIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each non-null item is returned to the pool, hidden and unbound, and the list is then cut
        /// back to startIndex entries.
        /// </summary>
        private void ReleaseAvailableConstructionItems(int startIndex = 0) {
            int availableConstructionItemCount = this.availableConstructionItems.Count;
            for (int availableConstructionItemIndex = startIndex; availableConstructionItemIndex < availableConstructionItemCount; ++availableConstructionItemIndex) {
                if (this.availableConstructionItems[availableConstructionItemIndex] != null) {
                    availableConstructionItemPool.ReleaseItem(this.availableConstructionItems[availableConstructionItemIndex]);
                    this.availableConstructionItems[availableConstructionItemIndex].UITransform.VisibleSelf = false;
                    this.availableConstructionItems[availableConstructionItemIndex].Unbind();
                }
            }

            this.availableConstructionItems.RemoveRange(startIndex, availableConstructionItemCount - startIndex);
        }

        /// <summary>
        /// Every item is assumed to have the first item's size. Example: table width 500, item
        /// 150x80, 7 items, spacing 10, margin 5 gives 3 columns and 3 rows (7/3 = 2, remainder 1),
        /// so 3*80 + 2*10 + 2*5 = 270. An empty list gives 0.
        /// </summary>
        private float GetScrollviewPreferredHeight() {
            var availableConstructionItemCount = this.availableConstructionItems.Count;
            if (availableConstructionItemCount <= 0) {
                return 0f;
            }

            Vector2 wantedSize = this.availableConstructionItems[0].GetWantedWidthHeight();

            var columnCount = Mathf.FloorToInt(this.availableConstructionItemsTable.UITransform.Width / wantedSize.x);
            var rowCount = availableConstructionItemCount / columnCount;
            if ((availableConstructionItemCount % columnCount) > 0) {
                ++rowCount;
            }
            float result = rowCount * wantedSize.y + (rowCount - 1) * this.availableConstructionItemsTable.VerticalSpacing + 2f * this.availableConstructionItemsTable.VerticalMargin;
            return result;
        }

        /// <summary>
        /// Sets the show animator's maximum height and the hide animator's minimum height; their
        /// other ends are left unchanged.
        /// </summary>
        private void SetAnimationHeight(float newHeight) {
            var animationItem = this.availableConstructionsScrollviewShowable.ShowAnimator.FindItem<float>(ItemIdentifiers.Height, this.availableConstructionsScrollviewShowable.UITransform);
            animationItem.Max = newHeight;

            animationItem = this.availableConstructionsScrollviewShowable.HideAnimator.FindItem<float>(ItemIdentifiers.Height, this.availableConstructionsScrollviewShowable.UITransform);
            animationItem.Min = newHeight;
        }

        /// <summary>
        /// Pool creation callback: new items start hidden and are made visible only when Refresh
        /// binds them.
        /// </summary>
        private void LoadConstructionQueueItem(AvailableConstructionItem availableConstructionItem) {
            availableConstructionItem.LoadIfNecessary();
            availableConstructionItem.UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// Makes this component end at the bottom of the scrollview, so the section follows the
        /// scrollview's size as it animates.
        /// </summary>
        private void AvailableConstructionScrollviewShowable_PositionOrSizeChange(bool positionChanged, bool sizeChanged) {
            if (!sizeChanged) {
                return;
            }

            if (!this.availableConstructionItemsTable.enabled) {
                return;
            }

            this.UITransform.Height = this.availableConstructionsScrollviewShowable.UITransform.Y + this.availableConstructionsScrollviewShowable.UITransform.Height;
        }

        /// <summary>
        /// Table auto-resize and the parent resizer are on only in the Visible state and off in any
        /// other state.
        /// </summary>
        private void AvailableConstructionScrollviewShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState) {
            var isVisible = newState == UIAbstractShowable.VisibilityState.Visible;
            this.availableConstructionItemsTable.AutoResize = isVisible;
            this.itemsTableParentResizer.enabled = isVisible;
        }

        /// <summary>
        /// A user click expands or collapses with animation rather than instantly.
        /// </summary>
        private void ExpandToggle_Switch(IUIToggle toggle, bool state) {
            this.ExpandAvailableConstructionScrollview(state, false);
        }

        #endregion Internals

    }
}
