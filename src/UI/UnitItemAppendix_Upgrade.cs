/*
 * Shows an upgrade marker on a unit item and fills a tooltip describing that upgrade. The marker
 * is visible only when an upgrade name is given, the empire is the local one and the mercenary
 * index is negative. It is interactive only when the empire's money stock covers the cost and its
 * resource access suffices. Bind links the tooltip to one reusable target object once, and Refresh
 * rewrites that object's fields in place. Bind must come before Refresh, because Refresh reads the
 * bound unit item's stamp.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using System;
    using Cyrotor;
    using Cyrotor.Mercury.Data.Presentation;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Data.Simulation.Costs;
    using Cyrotor.Mercury.Data.Tutorial;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Tooltips;
    using UnityEngine;

    public class UnitItemAppendix_Upgrade : UIComponent, IUnitItemAppendix
    {
        [SerializeField]
        private UITooltip upgradeTooltip;

        /// <summary>
        /// One instance lives for the whole component; Unbind clears it rather than replacing it,
        /// so the object the tooltip was bound to stays the one Refresh writes into.
        /// </summary>
        [NonSerialized]
        private TooltipTarget tooltipTarget = new TooltipTarget();

        /// <summary>
        /// Set by Bind and nulled by Unbind; Refresh dereferences it for the tutorial stamp, so
        /// calling Refresh while unbound throws a NullReferenceException.
        /// </summary>
        private UnitItem2 unitItem;

        #region IUnitItemAppendix members
        UITransform IUnitItemAppendix.UITransform
        {
            get
            {
                return this.UITransform;
            }
        }

        public void Refresh(byte empireIndex, int mercenaryIndex, StaticString upgradeDefinitionName, FixedPoint upgradeCost, ResourceAccessInfo[] upgradeResourceAccessInfo)
        {
            // All three conditions must hold: with the local empire and mercenaryIndex -1 the
            // marker shows, while mercenaryIndex 0 or another empire's index hides it.
            bool visible = (!StaticString.IsNullOrEmpty(upgradeDefinitionName) && empireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && mercenaryIndex < 0);
            this.UITransform.VisibleSelf = visible;

            // A hidden marker returns before touching the tooltip target or interactivity, so both
            // keep whatever the previous visible Refresh left.
            if (!visible)
            {
                return;
            }

            ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];

            // Money and resources must both suffice: a stock of 100 against a cost of 120 leaves
            // the marker non-interactive even when resource access is enough.
            bool interactive = (empireInfo.MoneyStock >= upgradeCost && Cyrotor.Mercury.UI.Utils.GameUtils.Resources.HasEnoughResourceAccess(ref empireInfo, ref upgradeResourceAccessInfo));
            this.UITransform.InteractiveSelf = interactive;

            ConstructibleDefinition militaryUnitDefinition = GameUtils.MilitaryForce.GetUnitDefinition(upgradeDefinitionName);
            ConstructibleUIMapper constructibleUIMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(upgradeDefinitionName);

            // A missing UI mapper still yields a tooltip, with error text naming the upgrade in
            // both title and description.
            this.tooltipTarget.Title = constructibleUIMapper?.Title ?? TextUtils.ErrorText(string.Format("Missing UIMapper for Unit Definition: '{0}'", upgradeDefinitionName));
            this.tooltipTarget.Description = constructibleUIMapper?.Description ?? TextUtils.ErrorText(string.Format("Missing UIMapper for Unit Definition: '{0}'", upgradeDefinitionName));
            this.tooltipTarget.Image = (constructibleUIMapper != null) ? constructibleUIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip) : UITexture.None;
            this.tooltipTarget.ConstructibleDefinition = militaryUnitDefinition;
            this.tooltipTarget.MoneyInstantCost = upgradeCost;
            this.tooltipTarget.ResourceAccessInfos = upgradeResourceAccessInfo;
            // Null resource info gives a count of 0, whereas Clear sets -1, so 0 marks a refreshed
            // target with no resource entries.
            this.tooltipTarget.ResourceAccessInfosCount = (upgradeResourceAccessInfo != null) ? upgradeResourceAccessInfo.Length : 0;
            this.tooltipTarget.DebugInfo = upgradeDefinitionName.ToString();

            // The tutorial tag is added only to a loaded stamp that has no tags yet, so repeated
            // refreshes do not stack it and any existing tag prevents it.
            if (this.unitItem.Stamp.IsLoaded && this.unitItem.Stamp.HasTags() == false)
            {
                this.unitItem.Stamp.AddTag(TutorialTags.UnitUpgradeAvailableTag);
            }
        }

        public void Bind(UnitItem2 unitItem)
        {
            this.unitItem = unitItem;
            // The same target object is passed in both target positions; later Refresh calls
            // change its fields without rebinding.
            this.upgradeTooltip.Bind(TooltipUtils.Constructible, this.tooltipTarget, this.tooltipTarget);
        }

        public void Unbind()
        {
            this.unitItem = null;
            // The target is emptied before the tooltip is unbound, so nothing from this unit
            // remains for the next Bind.
            this.tooltipTarget.Clear();
            this.upgradeTooltip.Unbind(true);
        }

        public void SetTooltipAnchorFromUnitItem(UITransform anchor)
        {
            this.upgradeTooltip.Anchor = anchor;
        }

        void IUnitItemAppendix.LoadIfNecessary()
        {
            // Explicit interface member that forwards to the unqualified LoadIfNecessary call.
            LoadIfNecessary();
        }
        #endregion

        /// <summary>
        /// Refresh sets only the image, definition, title, description, money cost and resource
        /// fields; production, culture and population values stay at their defaults or at what
        /// Clear last set.
        /// </summary>
        private class TooltipTarget : TitleAndDescription, IImageProvider, IConstructibleDefinitionProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IResourcePrerequisitesProvider
        {
            public UITexture Image
            {
                get;
                set;
            }

            public ConstructibleDefinition ConstructibleDefinition
            {
                get;
                set;
            }

            public ProductionCostType ProductionCostType
            {
                get;
                set;
            }

            public FixedPoint ProductionCost
            {
                get;
                set;
            }

            public FixedPoint MoneyInstantCost
            {
                get;
                set;
            }

            public FixedPoint CultureInstantCost
            {
                get;
                set;
            }

            public bool CanAffordCultureCost
            {
                get;
                set;
            }

            public FixedPoint PopulationInstantCost
            {
                get;
                set;
            }

            public bool CanAffordPopulationCost
            {
                get;
                set;
            }

            public ResourceAccessInfo[] ResourceAccessInfos
            {
                get;
                set;
            }

            public int ResourceAccessInfosCount
            {
                get;
                set;
            }

            public override void Clear()
            {
                this.Image = UITexture.None;
                this.ConstructibleDefinition = null;
                this.ProductionCostType = ProductionCostType.None;
                this.ProductionCost = FixedPoint.Zero;
                this.MoneyInstantCost = FixedPoint.Zero;
                this.PopulationInstantCost = FixedPoint.Zero;
                this.CanAffordPopulationCost = false;
                this.ResourceAccessInfos = null;
                // -1 marks a cleared target, distinct from the 0 that Refresh writes when there
                // are no resource entries.
                this.ResourceAccessInfosCount = -1;

                base.Clear();
            }
        }
    }
}
