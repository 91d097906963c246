/*
 * Fills the bottom strip of an available-construction card in the settlement screen: the title,
 * the remaining production turns, the money, influence and population costs, and pooled items for
 * strategic resources the current empire lacks. Bind stores the panel and card, then sets up the
 * three fixed cost items and the overflow tooltip. Refresh runs in a fixed order because each step
 * reads state left by the one before it. It collects missing resources first, then shows the
 * costs, may shorten the costs to bare icons depending on how many resources are missing, and
 * finally fits the number of missing-resource items to the slots the visible costs leave free.
 * Unbind clears what Bind set, Load pre-creates pooled items and Unload releases the pool.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI {
    /// <summary>
    /// Displays the missing strategic resources and mutes the "Produce" button.
    /// </summary>
    public class AvailableConstructionItem_BottomInformations : UIComponent {
        #region Localization keys

        /// <summary>
        /// Localization keys that BindTooltip places on the overflow tooltip target as its title
        /// and description.
        /// </summary>
        public static readonly string MultipleMissingResourcesTitleKey = "%SettlementScreenMultipleMissingResourcesItemTitle";
        public static readonly string MultipleMissingResourcesDescriptionKey = "%SettlementScreenMultipleMissingResourcesItemDescription";
        #endregion

        #region Fields
        [UnityEngine.SerializeField]
        private UITable1D layout;

        [UnityEngine.SerializeField]
        private UILabel constructibleTitle;

        [UnityEngine.SerializeField]
        private UILabel requiredTurnsLabel;

        [UnityEngine.SerializeField]
        private ResourceItem moneyInstantCostResourceItem;

        [UnityEngine.SerializeField]
        private ResourceItem influenceInstantCostResourceItem;

        [UnityEngine.SerializeField]
        private ResourceItem populationCostResourceItem;

        [UnityEngine.SerializeField]
        private UITransform missingResourcesTable;

        [UnityEngine.SerializeField]
        private PrefabReference missingResourceItemPrefab;

        [UnityEngine.SerializeField]
        private UILabel multipleMissingResourcesLabel;

        [UnityEngine.SerializeField]
        private UITooltip multipleMissingResourcesTooltip;

        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners multipleMissingResourcesStyleTagListeners;

        /// <summary>
        /// Total slots in the bottom row, shared by the title in list mode, each visible cost item
        /// and the missing-resource items. ResizeMissingResourceItemsIfNecessary subtracts the
        /// occupied ones to find how many resource items still fit.
        /// </summary>
        [UnityEngine.SerializeField]
        private int maximumNumberOfResourceSlots = 4;

        /// <summary>
        /// Set by Bind and cleared by Unbind. Refresh and the tooltip code read the panel field
        /// below, so they must only run between those two calls.
        /// </summary>
        private AvailableConstructionItem availableConstructionItem;

        private SettlementScreen_AvailableConstructionsPanel settlementScreenAvailableConstructionsPanel;

        /// <summary>
        /// Created once and reused across binds. Unbind clears its contents rather than replacing
        /// it.
        /// </summary>
        [NonSerialized]
        private MultipleMissingResourcesTooltipTarget multipleMissingResourcesTooltipTarget = new MultipleMissingResourcesTooltipTarget();

        private Pool<ResourceItem> missingResourceItemsPool;

        /// <summary>
        /// Resources the construction needs at a higher access level than the current empire has.
        /// It is rebuilt at the start of each Refresh and read by the collapse, resize and
        /// item-refresh steps that follow.
        /// </summary>
        private ListOfStruct<ResourceAccessInfo> missingResourceAccessInfos = new ListOfStruct<ResourceAccessInfo>();

        /// <summary>
        /// Pooled items currently taken from the pool, in display order. Entry i shows entry i of
        /// missingResourceAccessInfos.
        /// </summary>
        private List<ResourceItem> missingResourceItems = new List<ResourceItem>();
        #endregion

        #region Interface
        public void ChangeViewingMode(SettlementScreen_AvailableConstructionsPanel.ViewingMode viewingMode, bool instant = false) {
            // List mode anchors the layout at its start (origin 0), while every other mode centres
            // it (origin 0.5).
            layout.Origin = viewingMode == SettlementScreen_AvailableConstructionsPanel.ViewingMode.List ? 0f : 0.5f;
        }

        /// <summary>
        /// Constructs this item.
        /// </summary>
        /// <param name="constructibleUIMapper">Constructible UI mapper.</param>
        /// <param name="panel">the manager of every available constructions here.</param>
        /// <param name="item">The item previously registered in the panel.</param>
        public void Bind(ConstructibleUIMapper constructibleUIMapper, SettlementScreen_AvailableConstructionsPanel panel, AvailableConstructionItem item) {
            settlementScreenAvailableConstructionsPanel = panel;
            availableConstructionItem = item;
            Cyrotor.UI.Renderers.UILabel titleLabel = constructibleTitle;
            string titleText;
            // Two separate null cases fall back to the same error label: a null mapper, or a
            // mapper whose Title is null.
            if (constructibleUIMapper == null) {
                titleText = null;
            } else {
                titleText = constructibleUIMapper.Title;
            }
            if (titleText == null) {
                titleText = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
            titleLabel.Text = titleText;
            // The panel must already be stored at this point, because BindTooltip anchors the
            // tooltip to the panel's transform.
            BindTooltip();
            moneyInstantCostResourceItem.Bind(UIResourceType.Money);
            influenceInstantCostResourceItem.Bind(UIResourceType.Influence);
            populationCostResourceItem.Bind(UIResourceType.Population);
        }

        /// <summary>
        /// Deconstructs this item.
        /// </summary>
        public void Unbind() {
            moneyInstantCostResourceItem.Unbind();
            influenceInstantCostResourceItem.Unbind();
            populationCostResourceItem.Unbind();

            UnbindTooltip();

            settlementScreenAvailableConstructionsPanel = null;
            availableConstructionItem = null;
            // The list is emptied so stale entries cannot feed the tooltip target or the next card
            // that binds this component.
            missingResourceAccessInfos.Clear();
        }

        /// <summary>
        /// Refreshes this item.
        /// </summary>
        /// <param name="availableConstructionInfo">The available construction information.</param>
        /// <param name="availableConstructionFailureFlags">The available construction's failure flags.</param>
        public void Refresh(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags availableConstructionFailureFlags, int indexOfEmpireWide, string stabilityRequirements) {
            // The layout stays off while children change visibility and text, and it is turned
            // back on at the end of the method so it sees the final state.
            layout.enabled = false;

            // this block enables the viewpoint switching
            bool viewingModeIsList = SettingUtils.SettingService.ConstructibleViewingMode == SettlementScreen_AvailableConstructionsPanel.ViewingMode.List;
            // The title is only shown in list mode. In that mode it also takes one of the resource
            // slots counted in ResizeMissingResourceItemsIfNecessary.
            constructibleTitle.UITransform.VisibleSelf = viewingModeIsList;

            // this block makes visible the resource requirements if missing
            RefreshMissingStrategicResourceInfos(ref availableConstructionInfo);

            // this block displays the required turns for the construction project
            RefreshDuration(ref availableConstructionInfo, availableConstructionFailureFlags, indexOfEmpireWide);

            // this block displays the necessary resources IF construction has instant costs and has not been in progress
            ActionType currentBuyoutActionType = settlementScreenAvailableConstructionsPanel.CurrentBuyoutActionType;
            // The three costs come from one helper, which takes the failure flags and the panel's
            // current buyout action into account. Each cost is then handled by its own method.
            Utils.GameUtils.Settlement.GetAvailableConstructionCosts(ref availableConstructionInfo, availableConstructionFailureFlags, currentBuyoutActionType, out FixedPoint moneyCost, out FixedPoint influenceCost, out FixedPoint populationCost);
            RefreshMoneyCost(ref availableConstructionInfo, availableConstructionFailureFlags, moneyCost);
            RefreshInfluenceCost(ref availableConstructionInfo, availableConstructionFailureFlags, influenceCost);
            RefreshPopulationCost(ref availableConstructionInfo, availableConstructionFailureFlags, populationCost);
            // This step must come after the cost methods, because it reads their visibility. It
            // must also come after the missing-resource collection, because it reads that count.
            CollapseInstantCostsIFN(availableConstructionFailureFlags);

            // this block displays and updates the different failures if any
            bool missingResources = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionMissingAvailablesResource) != ConstructionFailureFlags.None;
            missingResourcesTable.UITransform.VisibleSelf = missingResources;

            if (missingResources) {
                // The table is switched off while items are taken from or returned to the pool and
                // rebound, then switched on again after both steps.
                missingResourcesTable.enabled = false;

                // Resizing comes before the item refresh because the refresh loops over exactly
                // the items left in missingResourceItems.
                ResizeMissingResourceItemsIfNecessary();
                RefreshMissingStrategicResourceItems(availableConstructionFailureFlags);

                missingResourcesTable.enabled = true;
            }

            layout.enabled = true;
        }
        #endregion

        #region UIComponent
        protected override void Load() {
            // The missing-resources table is loaded before the base load and before the pool,
            // which uses the table's transform as the parent of its items.
            missingResourcesTable.LoadIfNecessary();
            base.Load();

            multipleMissingResourcesStyleTagListeners.Reload();

            missingResourceItemsPool.Load(missingResourcesTable.UITransform, missingResourceItemPrefab);

            // Four items are pre-created and added to missingResourceItems. The first resize then
            // releases any that the current layout has no room for.
            for (int i = 0; i < 4; i++) {
                GetOrCreateMissingResourceItem();
            }
        }

        protected override void Unload() {
            multipleMissingResourcesStyleTagListeners.Unload();
            missingResourceItemsPool.Unload();

            base.Unload();
        }
        #endregion

        #region Details
        private void RefreshDuration(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags availableConstructionFailureFlags, int indexOfEmpireWide) {
            // in construction
            bool displayRequiredTurns = false;
            int availableConstructionDuration = 0;

            // A non-negative index selects an entry in the empire-wide construction snapshot and
            // uses its remaining turns. A negative index uses the turns on the construction info
            // itself.
            if (indexOfEmpireWide >= 0) {
                EmpireWideConstructionInfo empireWideConstructionInfo = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[indexOfEmpireWide];
                // Turns are only shown when no failure flag is set at all and the panel is not in
                // buyout mode.
                displayRequiredTurns = empireWideConstructionInfo.NumberOfRemainingProductionTurn > FixedPoint.Zero && availableConstructionFailureFlags == ConstructionFailureFlags.None && !settlementScreenAvailableConstructionsPanel.IsInBuyoutMode;
                availableConstructionDuration = empireWideConstructionInfo.NumberOfRemainingProductionTurn;
            } else {
                // Apart from positive turns, an active scientist affinity toggle also makes the
                // label show, even when the construction has zero production turns.
                displayRequiredTurns = (Cyrotor.Mercury.Interop.Snapshots.AffinityPanelSnapshot.PresentationData.ScientistAffinityInfo.IsToggledOn || availableConstructionInfo.NumberOfProductionTurns > FixedPoint.Zero) && availableConstructionFailureFlags == ConstructionFailureFlags.None && !settlementScreenAvailableConstructionsPanel.IsInBuyoutMode;
                availableConstructionDuration = availableConstructionInfo.NumberOfProductionTurns;
            }

            // The visibility is assigned and read back in one expression. The text is only
            // formatted when the label is shown.
            bool visibleSelf = (requiredTurnsLabel.UITransform.VisibleSelf = displayRequiredTurns);

            if (visibleSelf) {
                requiredTurnsLabel.Text = Utils.FormatUtils.FormatDuration(availableConstructionDuration, true);
            }
        }

        private void RefreshMoneyCost(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags availableConstructionFailureFlags, FixedPoint moneyCost) {
            // Any missing strategic resource hides the cost, even when it is positive. In that
            // case the missing-resource items take the row instead.
            bool hasImpact = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionMissingAvailablesResource) == ConstructionFailureFlags.None;
            bool hasMoney = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughMoney) == ConstructionFailureFlags.None;

            // Check if the item is in progress: Hide the ResourceItem's Money cost if the reward is not claimable.
            bool displayCost = moneyCost > FixedPoint.Zero & hasImpact;
            moneyInstantCostResourceItem.UITransform.VisibleSelf = displayCost;
            if (!displayCost) {
                return;
            }

            string moneyCostText = Utils.FormatUtils.FormatCost(moneyCost);
            moneyInstantCostResourceItem.Refresh(moneyCostText, hasMoney);

            // If the money is not enough, the tooltip lists a failure that carries the formatted
            // cost as its parameter. Otherwise the tooltip receives the raw cost.
            if (!hasMoney) {
                moneyInstantCostResourceItem.TooltipTarget.Failures = Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughMoney).AppendParam(ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughMoney, moneyCostText).Translate(false);
            } else {
                moneyInstantCostResourceItem.TooltipTarget.MoneyInstantCost = moneyCost;
            }

            moneyInstantCostResourceItem.UITransform.VisibleSelf = true;
        }

        private void RefreshInfluenceCost(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags availableConstructionFailureFlags, FixedPoint influenceCost) {
            // The logic matches RefreshMoneyCost, checked against the influence failure flag
            // instead.
            bool hasCulture = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughInfluence) == ConstructionFailureFlags.None;
            bool hasImpact = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionMissingAvailablesResource) == ConstructionFailureFlags.None;

            // Check if the item is in progress: Hide the ResourceItem's Culture cost if the reward is not claimable.
            bool displayCost = influenceCost > FixedPoint.Zero & hasImpact;
            influenceInstantCostResourceItem.UITransform.VisibleSelf = displayCost;
            if (!displayCost) {
                return;
            }

            string influenceCostText = Utils.FormatUtils.FormatCost(influenceCost);
            influenceInstantCostResourceItem.Refresh(influenceCostText, hasCulture);

            if (!hasCulture) {
                // If the influence is not enough, the tooltip gets the translated failure that
                // carries the cost text. Otherwise it gets the raw cost.
                influenceInstantCostResourceItem.TooltipTarget.Failures = Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughInfluence).AppendParam(ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughInfluence, influenceCostText).Translate(false);
            } else {
                influenceInstantCostResourceItem.TooltipTarget.CultureInstantCost = influenceCost;
            }

            influenceInstantCostResourceItem.UITransform.VisibleSelf = true;
        }

        private void RefreshPopulationCost(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags availableConstructionFailureFlags, FixedPoint populationCost) {
            // The prerequisite flag together with a positive minimum population replaces the
            // normal cost. The item then shows the minimum, always marked unaffordable, and the
            // method skips the missing-resource check below.
            bool populationCostOverrided = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionConstructibleHasPopulationPrerequisite) != ConstructionFailureFlags.None;

            // A minimal-population prerequisite takes the place of the population cost when the
            // prerequisite failure flag is set. It is always shown as unaffordable.
            if (availableConstructionInfo.MinimalPopulationPrerequisite > 0 && populationCostOverrided) {
                string populationCostText = Utils.FormatUtils.FormatCost(availableConstructionInfo.MinimalPopulationPrerequisite);
                populationCostResourceItem.Refresh(populationCostText, false);
                populationCostResourceItem.TooltipTarget.Failures = Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(ConstructionFailureFlags.SelectionConstructibleHasPopulationPrerequisite).Translate(false);

                populationCostResourceItem.UITransform.VisibleSelf = true;
                return;
            }

            bool hasPopulation = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionSettlementDoesNotHaveEnoughPopulation) == ConstructionFailureFlags.None;
            bool hasImpact = (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionMissingAvailablesResource) == ConstructionFailureFlags.None;

            // Check if the item is in progress: Hide the ResourceItem's Population cost if the reward is not claimable.
            bool displayCost = populationCost > FixedPoint.Zero & hasImpact;
            populationCostResourceItem.UITransform.VisibleSelf = displayCost;
            if (!displayCost) {
                return;
            }

            // Unlike the money and influence costs, the displayed text is the negated cost,
            // rounded up. The plainly formatted cost is only used as the failure parameter.
            string formatedInstateCost = Utils.FormatUtils.FormatAmount(-populationCost, true, Rounding.Ceil, true, 0, false);
            populationCostResourceItem.Refresh(formatedInstateCost, hasPopulation);

            if (!hasPopulation) {
                string populationCostText = Utils.FormatUtils.FormatCost(populationCost);
                populationCostResourceItem.TooltipTarget.Failures = Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(ConstructionFailureFlags.SelectionSettlementDoesNotHaveEnoughPopulation).AppendParam(ConstructionFailureFlags.SelectionSettlementDoesNotHaveEnoughPopulation, populationCostText).Translate(false);
            } else {
                populationCostResourceItem.TooltipTarget.PopulationInstantCost = populationCost;
            }

            populationCostResourceItem.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Counts the visible cost items and, when the row would be crowded, replaces their text
        /// with empty strings. Only the icons and the affordable or unaffordable state remain.
        /// </summary>
        private void CollapseInstantCostsIFN(ConstructionFailureFlags availableConstructionFailureFlags) {
            bool visibleMoney = moneyInstantCostResourceItem.UITransform.VisibleSelf;
            bool visibleInfluence = influenceInstantCostResourceItem.UITransform.VisibleSelf;
            bool visiblePopulation = populationCostResourceItem.UITransform.VisibleSelf;

            // at least > 0
            int instantCostCounter = 0;
            if (visibleMoney) {
                instantCostCounter++;
            }
            if (visibleInfluence) {
                instantCostCounter++;
            }
            if (visiblePopulation) {
                instantCostCounter++;
            }
            // With no visible cost there is nothing to shorten.
            if (instantCostCounter <= 0) {
                return;
            }

            // all costs are displayed - if more than 1 missing resource
            bool collapseCosts = false;

            // construction is available to produce
            if (availableConstructionFailureFlags == ConstructionFailureFlags.None) {
                // Without failures, two costs trigger shortening in normal mode, while buyout mode
                // allows two and shortens at three.
                int maximumInstantCostCounter = settlementScreenAvailableConstructionsPanel.IsInBuyoutMode ? 3 : 2;
                collapseCosts = instantCostCounter >= maximumInstantCostCounter;
            }
            // construction is missing resources
            else {
                int missingAccessInfosCount = missingResourceAccessInfos.Length;
                // Because && binds tighter than ||, this reads "(two or more costs and at least
                // one missing resource) or two or more missing resources". Example: 1 cost with 1
                // missing resource keeps the text, 2 costs with 1 missing resource shorten it, and
                // 2 missing resources always shorten it.
                collapseCosts = instantCostCounter >= 2 && missingAccessInfosCount >= 1 || missingAccessInfosCount >= 2;
            }

            if (!collapseCosts) {
                return;
            }

            if (visibleMoney) {
                // The affordability flag is passed again so the shortened item keeps its failure
                // styling.
                moneyInstantCostResourceItem.Refresh(string.Empty, (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughMoney) == ConstructionFailureFlags.None);
            }
            if (visibleInfluence) {
                influenceInstantCostResourceItem.Refresh(string.Empty, (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionEmpireDoesNotHaveEnoughInfluence) == ConstructionFailureFlags.None);
            }
            if (visiblePopulation) {
                populationCostResourceItem.Refresh(string.Empty, (availableConstructionFailureFlags & ConstructionFailureFlags.SelectionSettlementDoesNotHaveEnoughPopulation) == ConstructionFailureFlags.None);
            }
        }

        private void RefreshMissingStrategicResourceInfos(ref AvailableConstructionInfo availableConstructionInfo) {
            // The list is rebuilt from scratch on every refresh. It holds copies of the entries
            // taken from the construction info.
            missingResourceAccessInfos.Clear();

            IDatabase<ResourceDefinition> resourceDefinitionDatabase = Databases.GetDatabase<ResourceDefinition>();
            ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            for (int i = availableConstructionInfo.ResourceAccessInfo.Length, j = 0; j < i; j++) {
                ref ResourceAccessInfo resourceAccessInfo = ref availableConstructionInfo.ResourceAccessInfo[j];

                ResourceDefinition resourceDefinition = resourceDefinitionDatabase.GetValue(resourceAccessInfo.ResourceDefinitionName);
                // Resource names that are not in the database are skipped and never counted as
                // missing.
                if (resourceDefinition == null) {
                    continue;
                }

                // A resource counts as missing when the empire's access count for that resource
                // type is below the level the construction requires.
                if (currentEmpireInfo.ResourceInfo[(int)resourceDefinition.ResourceType].AccessCount < resourceAccessInfo.LevelAccess) {
                    missingResourceAccessInfos.Add(ref resourceAccessInfo);
                }
            }
        }

        private void ResizeMissingResourceItemsIfNecessary() {
            int numberOfMissingResourceItemsToProduce = missingResourceAccessInfos.Length;
            // Starts from the full slot budget and subtracts one for the title in list mode and
            // one for each visible cost item.
            int numberOfFreeResourceSlots = maximumNumberOfResourceSlots;

            // Number of constructible's bottom information string items
            if (SettingUtils.SettingService.ConstructibleViewingMode == SettlementScreen_AvailableConstructionsPanel.ViewingMode.List) {
                numberOfFreeResourceSlots--;
            }

            if (moneyInstantCostResourceItem.UITransform.VisibleSelf) { numberOfFreeResourceSlots--; }
            if (influenceInstantCostResourceItem.UITransform.VisibleSelf) { numberOfFreeResourceSlots--; }
            if (populationCostResourceItem.UITransform.VisibleSelf) { numberOfFreeResourceSlots--; }

            // The error is only logged. Execution continues, and the clamp below turns a zero or
            // negative budget into zero items.
            if (numberOfFreeResourceSlots <= 0) {
                Cyrotor.Diagnostics.LogError("Missing free resource slots to be able to feedback missing strategic resources");
            }

            // If not all missing resources fit, one slot is kept back for the "+N" overflow label.
            // Example: 4 slots, list mode and one cost visible leave 2 free; with 3 missing
            // resources, 2 < 3 gives 1 item plus the label, while 2 missing resources give 2
            // items.
            int numberOfResourceItemsToDisplay = Mathf.Max(0, numberOfFreeResourceSlots < numberOfMissingResourceItemsToProduce ? numberOfFreeResourceSlots - 1 : numberOfMissingResourceItemsToProduce);
            int numberOfExistingMissingResourceItems = missingResourceItems.Count;
            int resourceItemsToCreateOrRemove = Mathf.Abs(numberOfResourceItemsToDisplay - numberOfExistingMissingResourceItems);

            if (numberOfExistingMissingResourceItems < numberOfResourceItemsToDisplay) {
                for (int i = 0; i < resourceItemsToCreateOrRemove; i++) {
                    GetOrCreateMissingResourceItem();
                }
            }
            else if (numberOfExistingMissingResourceItems > numberOfResourceItemsToDisplay) {
                // Surplus items from the display count onward are hidden and returned to the pool.
                // The removal range then drops exactly those entries, for example 4 existing and 1
                // to display releases indices 1 to 3.
                for (int i = numberOfResourceItemsToDisplay; i < numberOfExistingMissingResourceItems; i++) {
                    ResourceItem missingResourceItem = missingResourceItems[i];
                    if (missingResourceItem == null) {
                        continue;
                    }

                    ReleaseMissingResourceItem(missingResourceItem);
                }

                missingResourceItems.RemoveRange(numberOfResourceItemsToDisplay, resourceItemsToCreateOrRemove);
            }
        }

        private void RefreshMissingStrategicResourceItems(ConstructionFailureFlags availableConstructionFailureFlags) {
            if ((availableConstructionFailureFlags & ConstructionFailureFlags.SelectionMissingAvailablesResource) == ConstructionFailureFlags.None) {
                multipleMissingResourcesLabel.UITransform.VisibleSelf = false;
                return;
            }

            // The loop runs over the items, not the access infos. The resize step never keeps more
            // items than there are missing resources, so the index into the infos stays in range.
            int numberOfMissingResourceItems = missingResourceItems.Count;

            for (int i = 0; i < numberOfMissingResourceItems; i++) {
                ref ResourceAccessInfo resourceAccessInfo = ref missingResourceAccessInfos.Data[i];

                ResourceItem missingResourceItem = missingResourceItems[i];

                // The item is only rebound when it shows a different resource. On rebinding, its
                // tooltip is also anchored to the panel.
                if (missingResourceItem.IsBoundTo(resourceAccessInfo.ResourceDefinitionName) == false) {
                    missingResourceItem.Bind(resourceAccessInfo.ResourceDefinitionName);
                    missingResourceItem.SetTooltipAnchor(settlementScreenAvailableConstructionsPanel.UITransform);
                }

                missingResourceItem.Refresh(ref resourceAccessInfo, false);
                missingResourceItem.UITransform.VisibleSelf = true;
            }

            // Any missing resources beyond the shown items are counted on the overflow label.
            // Example: 5 missing resources with 2 items leave "+3".
            int remainingMissingResourceAccessInfos = missingResourceAccessInfos.Length - numberOfMissingResourceItems;
            bool haveMultipleMissingResources = remainingMissingResourceAccessInfos > 0;
            
            multipleMissingResourcesLabel.UITransform.VisibleSelf = haveMultipleMissingResources;
            if (!haveMultipleMissingResources) {
                return;
            }

            multipleMissingResourcesLabel.Text = Utils.FormatUtils.FormatAmount(remainingMissingResourceAccessInfos, true);
            
            // The tooltip receives every missing resource, including those shown as items. The
            // length is passed separately from the backing array.
            multipleMissingResourcesTooltipTarget.ResourceAccessInfos = missingResourceAccessInfos.Data;
            multipleMissingResourcesTooltipTarget.ResourceAccessInfosCount = missingResourceAccessInfos.Length;
            
            // The label is moved to the last sibling so it comes after the pooled items in the
            // table.
            multipleMissingResourcesLabel.transform.SetAsLastSibling();

            // The tags are cleared before the not-enough-resources style is added, so tags from an
            // earlier refresh do not stack up.
            multipleMissingResourcesStyleTagListeners.ClearTags();
            multipleMissingResourcesStyleTagListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.NotEnoughResources);
            multipleMissingResourcesStyleTagListeners.ApplyTags();
        }

        private void GetOrCreateMissingResourceItem() {
            // The item taken from the pool is appended, so the list order matches the order of the
            // access infos it will display.
            ResourceItem missingResourceItem = missingResourceItemsPool.GetOrCreateItem();
            missingResourceItems.Add(missingResourceItem);
        }

        private void ReleaseMissingResourceItem(ResourceItem missingResourceItem) {
            // The item is hidden before it goes back to the pool, so it is not shown while it is
            // unused.
            missingResourceItem.UITransform.VisibleSelf = false;
            missingResourceItemsPool.ReleaseItem(missingResourceItem);
        }

        /// <summary>
        /// Points the bottom-instruction item's multi-missing resources label to the SettlementScreen window's tooltip manager.
        /// </summary>
        private void BindTooltip() {
            multipleMissingResourcesTooltipTarget.Title = MultipleMissingResourcesTitleKey;
            multipleMissingResourcesTooltipTarget.Description = MultipleMissingResourcesDescriptionKey;

            // The same target object is passed in both target positions of the tooltip bind. Its
            // title and description keys are set just before this call.
            multipleMissingResourcesTooltip.Bind(TooltipUtils.Constructible, multipleMissingResourcesTooltipTarget, multipleMissingResourcesTooltipTarget);
            multipleMissingResourcesTooltip.Anchor = settlementScreenAvailableConstructionsPanel.UITransform;
        }

        /// <summary>
        /// Frees the bottom-instruction item's multi-missing resources label from the SettlementScreen window's tooltip manager.
        /// </summary>
        private void UnbindTooltip() {
            multipleMissingResourcesTooltipTarget.Clear();
            multipleMissingResourcesTooltip.Unbind(true);
        }
        #endregion
    }
}
