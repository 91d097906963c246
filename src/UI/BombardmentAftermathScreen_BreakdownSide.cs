/*
 * Fills one empire's side of the bombardment aftermath: a title, combat strength and health
 * statistics, and the units, extensions and trade roads breakdown groups. PostLoad binds the
 * statistic items, gives each group a reference back to this side and binds the group types.
 * PreUnload reverses all of that. Refresh updates the title, statistics and groups from one
 * BombardmentAftermathEmpireInfo and then syncs the expand-all toggle. Each group's Expand calls
 * RefreshExpandToggle here, so the toggle also follows expands and collapses of single groups.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_BreakdownSide : UIShowable
    {
        [SerializeField]
        private UILabel breakdownTitle;
        [SerializeField]
        private UIToggle expandAllToggle;
        [SerializeField]
        private UITooltip expandAllToggleTooltip;
        [Header("Statistics")]
        [SerializeField]
        private UITransform statisticItemsGroup;
        [SerializeField]
        private AftermathBreakdownItem combatStrengthLoss;
        [SerializeField]
        private AftermathBreakdownItem healthLoss;
        [SerializeField]
        private UILabel noStatisticLabel;
        [Header("Units")]
        [SerializeField]
        private BombardmentAftermathScreen_BreakdownGroup_Units breakdownGroupUnits;
        [Header("Extensions")]
        [SerializeField]
        private BombardmentAftermathScreen_BreakdownGroup_Extensions breakdownGroupExtensions;
        [Header("Trade Roads")]
        [SerializeField]
        private BombardmentAftermathScreen_BreakdownGroup_TradeRoads breakdownGroupTradeRoads;

        /// <summary>
        /// Sets up the aftermath breakdown.
        /// </summary>
        public void PostLoad()
        {
            this.combatStrengthLoss.Bind(AftermathBreakdownItemType.CombatStrength);
            this.healthLoss.Bind(AftermathBreakdownItemType.Health);

            // Groups get their owner here. They need it before any Expand, which calls back into
            // RefreshExpandToggle.
            this.breakdownGroupUnits.PostLoad(this);
            this.breakdownGroupExtensions.PostLoad(this);
            this.breakdownGroupTradeRoads.PostLoad(this);

            this.breakdownGroupUnits.Bind(AftermathBreakdownGroupType.Units);
            this.breakdownGroupExtensions.Bind(AftermathBreakdownGroupType.Extensions);
            this.breakdownGroupTradeRoads.Bind(AftermathBreakdownGroupType.TradeRoads);
        }

        /// <summary>
        /// Resets the aftermath breakdown.
        /// </summary>
        public void PreUnload()
        {
            this.combatStrengthLoss.Unbind();
            this.healthLoss.Unbind();

            // Each group is unbound before PreUnload releases its items and drops its owner.
            this.breakdownGroupUnits.Unbind();
            this.breakdownGroupExtensions.Unbind();
            this.breakdownGroupTradeRoads.Unbind();

            this.breakdownGroupUnits.PreUnload();
            this.breakdownGroupExtensions.PreUnload();
            this.breakdownGroupTradeRoads.PreUnload();
        }

        /// <summary>
        /// Expand-all counts as expanded only when at least one group has items and every group
        /// that has items is expanded. Empty groups are ignored. Example: units with items and
        /// expanded, extensions empty, trade roads with items but collapsed gives false.
        /// </summary>
        public void RefreshExpandToggle()
        {
            bool hasUnitLosses = this.breakdownGroupUnits.NumberOfItems > 0;
            bool hasExtensionLosses = this.breakdownGroupExtensions.NumberOfItems > 0;
            bool hasTradeRoadLosses = this.breakdownGroupTradeRoads.NumberOfItems > 0;

			bool needsToolbarVisible = hasUnitLosses || hasExtensionLosses || hasTradeRoadLosses;
			bool isExpanded = needsToolbarVisible;

			if (hasUnitLosses)
            {
                isExpanded &= this.breakdownGroupUnits.IsExpanded;
            }

            if (hasExtensionLosses)
            {
                isExpanded &= this.breakdownGroupExtensions.IsExpanded;
            }

            if (hasTradeRoadLosses)
            {
                isExpanded &= this.breakdownGroupTradeRoads.IsExpanded;
            }

            this.expandAllToggleTooltip.Message = isExpanded ? "%AftermathScreenReduceAllDescription"
                                                             : "%AftermathScreenExpandAllDescription";

            this.expandAllToggle.State = isExpanded;
            // The toggle can be used only when some group has items.
            this.expandAllToggle.UITransform.InteractiveSelf = needsToolbarVisible;
        }

        /// <summary>
        /// A group with no items ignores an expand request but still collapses. Each call here
        /// refreshes the expand-all toggle through the group's callback.
        /// </summary>
        public void ExpandAllBreakdownGroups(bool expand, bool instant = false)
        {
            this.breakdownGroupUnits.Expand(expand, instant);
            this.breakdownGroupExtensions.Expand(expand, instant);
            this.breakdownGroupTradeRoads.Expand(expand, instant);
        }

        public void Refresh(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            // The title says whether the breakdown belongs to the local empire or to another one,
            // by comparing the target empire index with the local one.
            this.breakdownTitle.Text = bombardmentAftermathEmpireInfo.TargetEmpireIndex == localEmpireIndex ? "%AftermathScreenYourBreakdownTitle" : "%AftermathScreenTheirBreakdownTitle";

            this.RefreshStats(ref bombardmentAftermathEmpireInfo);
            this.breakdownGroupUnits.Refresh(ref bombardmentAftermathEmpireInfo);
            this.breakdownGroupExtensions.Refresh(ref bombardmentAftermathEmpireInfo);
            // The groups are refreshed before RefreshExpandToggle because it reads their item
            // counts and expanded states.
            this.breakdownGroupTradeRoads.Refresh(ref bombardmentAftermathEmpireInfo);

            this.RefreshExpandToggle();
        }

        protected override void Load()
        {
            // The toggle is loaded before base.Load, and its handler is attached afterwards.
            // Unload detaches it first.
            this.expandAllToggle.LoadIfNecessary();

            base.Load();

            this.expandAllToggle.Switch += this.ExpandAllToggle_Switch;
        }

        protected override void Unload()
        {
            this.expandAllToggle.Switch -= this.ExpandAllToggle_Switch;

            base.Unload();
        }

        /// <summary>
        /// A statistic item is refreshed only when its UpdateVisibility accepts the before and
        /// after values. If neither item is accepted, the statistics group is hidden and the
        /// no-statistic label is shown instead.
        /// </summary>
        private void RefreshStats(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            bool hasNoStatisticLosses = true;

            // Combat Strength Loss
            if (this.combatStrengthLoss.UpdateVisibility(bombardmentAftermathEmpireInfo.TargetCombatStrengthBefore, bombardmentAftermathEmpireInfo.TargetCombatStrengthAfter))
            {
                this.combatStrengthLoss.Refresh(bombardmentAftermathEmpireInfo.TargetCombatStrengthBefore, bombardmentAftermathEmpireInfo.TargetCombatStrengthAfter);

                hasNoStatisticLosses = false;
            }

            // Health Loss
            if (this.healthLoss.UpdateVisibility(bombardmentAftermathEmpireInfo.TargetHealthBefore, bombardmentAftermathEmpireInfo.TargetHealthAfter))
            {
                this.healthLoss.Refresh(bombardmentAftermathEmpireInfo.TargetHealthBefore, bombardmentAftermathEmpireInfo.TargetHealthAfter);

                hasNoStatisticLosses = false;
            }

            this.statisticItemsGroup.VisibleSelf = !hasNoStatisticLosses;
            this.noStatisticLabel.UITransform.VisibleSelf = hasNoStatisticLosses;
        }

        private void ExpandAllToggle_Switch(IUIToggle toggle, bool state)
        {
            // A click on the toggle expands or collapses every group with animation.
            this.ExpandAllBreakdownGroups(state);
        }
    }
}
