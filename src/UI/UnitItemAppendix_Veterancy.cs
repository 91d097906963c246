/*
 * Shows a unit's veterancy level as a row of item icons in a circular layout when the level fits
 * within the supported count, and otherwise as a text label such as "x 5". Bind loads the layout
 * and tooltip, tops the layout up with prefab instances until it has at least the supported number
 * of items, caches those items and fills a single-stat tooltip target. Refresh then toggles the
 * cached items and records the unit's GUID on that target, while the highlight methods mark a
 * range of levels. Refresh and the highlight methods read the cached array, so they need a prior
 * Bind; Unbind nulls that array.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using System;
    using Cyrotor.Mercury.Data.Presentation;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Layouts;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Tooltips;
    using UnityEngine;

    public class UnitItemAppendix_Veterancy : UIComponent, IUnitItemAppendix
    {
        [SerializeField]
        private int numberOfSupportedVeterancyLevels = 3;
        [SerializeField]
        private UILayoutCircular veterancyLayout;
        [SerializeField]
        private PrefabReference veterancyItemPrefab;
        [SerializeField]
        private UILabel veterancyLabel;
        [SerializeField]
        private UITooltip tooltip;

        [NonSerialized]
        private MilitarySingleStatTooltipTarget militarySingleStatTooltipTarget = new MilitarySingleStatTooltipTarget();

        private UnitItem2 unitItem;
        /// <summary>
        /// Filled by Bind from the layout's children, so it may be longer than the supported count
        /// if the layout already held more items.
        /// </summary>
        private VeterancyLevelItem[] veterancyLevelItems;

        #region IUnitItemAppendix members
        UITransform IUnitItemAppendix.UITransform
        {
            get
            {
                return this.UITransform;
            }
        }

        public void Refresh(SimulationEntityGUID unitGUID, int veterancyLevel)
        {
            // Level 0 or below hides the whole appendix, yet the code below still updates the
            // items, the label and the tooltip GUID.
            bool visible = (veterancyLevel > 0);

            this.UITransform.VisibleSelf = visible;

            bool layoutVisible = veterancyLevel <= this.numberOfSupportedVeterancyLevels;

            this.veterancyLayout.UITransform.VisibleSelf = layoutVisible;
            this.veterancyLabel.UITransform.VisibleSelf = !layoutVisible;

            if (layoutVisible)
            {
                this.veterancyLayout.enabled = false;

                // The items change only while the layout is disabled; it is re-enabled once they
                // have all been updated.
                for (int i = 0, childCount = this.veterancyLevelItems.Length; i < childCount; i++)
                {
                    if (this.veterancyLevelItems[i] == null)
                    {
                        continue;
                    }

                    // Item i is shown when i < level: level 2 shows items 0 and 1 and hides item
                    // 2.
                    this.veterancyLevelItems[i].UpdateVisibility(i <= veterancyLevel - 1, false);
                }

                this.veterancyLayout.enabled = true;
            }
            else
            {
                this.veterancyLabel.Text = string.Format("x {0}", veterancyLevel);
            }

            // Stored on every call, including hidden ones, so the tooltip always refers to the
            // last unit refreshed.
            this.militarySingleStatTooltipTarget.UnitGUID = unitGUID;
        }

        public void HighlightVeterancyItems(int startingVeterancyLevel, int endingVeterancyLevel)
        {
            // A starting level beyond the supported count changes nothing, leaving earlier
            // highlights in place.
            if (startingVeterancyLevel > this.numberOfSupportedVeterancyLevels)
                return;

            // Worked example: start 2, end 5, supported 3 clamps the end to 3, highlighting items
            // 1 and 2; an end below the start is raised to the start.
            endingVeterancyLevel = Mathf.Clamp(endingVeterancyLevel, startingVeterancyLevel, this.numberOfSupportedVeterancyLevels);

            for (int i = 0, veterancyLevelItemsCount = this.veterancyLevelItems.Length; i < veterancyLevelItemsCount; i++)
            {
                bool highlight = (i >= startingVeterancyLevel - 1 && i <= endingVeterancyLevel - 1);

                this.veterancyLevelItems[i].Highlight(highlight, false);
            }
        }

        public void UnhighlightVeterancyItems()
        {
            for (int i = 0, veterancyLevelItemsCount = this.veterancyLevelItems.Length; i < veterancyLevelItemsCount; i++)
            {
                this.veterancyLevelItems[i].Highlight(false, false);
            }
        }

        public void Bind(UnitItem2 unitItem)
        {
            this.veterancyLayout.enabled = true;

            this.veterancyLayout.LoadIfNecessary();
            this.tooltip.LoadIfNecessary();

            this.unitItem = unitItem;

            // A null result from the child search counts as zero existing items.
            int currentVeterancyItemsCount = this.veterancyLayout.GetComponentsInChildren<VeterancyLevelItem>()?.Length ?? 0;

            if (currentVeterancyItemsCount < this.numberOfSupportedVeterancyLevels)
            {
                // Creates only the shortfall: with 1 existing item and 3 supported, 2 prefab
                // instances are added.
                this.veterancyLayout.UITransform.ReserveChildren(this.numberOfSupportedVeterancyLevels - currentVeterancyItemsCount, this.veterancyItemPrefab.Transform, "VeterancyLevelItem");
            }

            // Queried again after reserving so the cache includes any newly created items.
            this.veterancyLevelItems = this.veterancyLayout.GetComponentsInChildren<VeterancyLevelItem>();

            UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(UIUnitSingleStats.VeterancyLevel);

            this.militarySingleStatTooltipTarget.Title = enumUIMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper");
            // A missing mapper still yields a tooltip, with error text naming the enum value and
            // type.
            this.militarySingleStatTooltipTarget.Description = enumUIMapper?.Description ?? TextUtils.ErrorText($"Missing UIMapper relating to Enum Value: '{UIUnitSingleStats.VeterancyLevel}' of Type: '{typeof(UIUnitSingleStats).Name}'.");
            this.militarySingleStatTooltipTarget.DebugInfo = $"Enum Value: '{UIUnitSingleStats.VeterancyLevel}' of Type: '{typeof(UIUnitSingleStats).Name}'.";

            // Unlike the upgrade appendix, null is passed as the second target.
            this.tooltip.Bind(Cyrotor.Mercury.UI.Helpers.TooltipUtils.VeterancySingleStat, this.militarySingleStatTooltipTarget, null);
        }

        public void Unbind()
        {
            this.unitItem = null;
            this.veterancyLevelItems = null;
            this.tooltip.Unbind(true);
            this.militarySingleStatTooltipTarget.Clear();
        }

        /// <summary>
        /// Left empty, so this tooltip keeps its own anchor instead of following the unit item.
        /// </summary>
        public void SetTooltipAnchorFromUnitItem(UITransform anchor)
        {
        }

        void IUnitItemAppendix.LoadIfNecessary()
        {
            // Explicit interface member that forwards to the unqualified LoadIfNecessary call.
            LoadIfNecessary();
        }
        #endregion
    }
}
