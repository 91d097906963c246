/*
 * Counts the target empire's lost trade roads per resource type and shows one item per type.
 * ComputeItemLosses fills tradeRoadLossesPerResourceType, and RefreshItems turns each entry into
 * an item. It reuses an existing item found by the resource mapper's name, or binds a new pool
 * item to the resource type, and then releases the items that are left.
 */
using System.Collections.Generic;

using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_BreakdownGroup_TradeRoads : BombardmentAftermathScreen_AbstractBreakdownGroup<BombardmentAftermathEmpireInfo>
    {
        /// <summary>
        /// Rebuilt on every ComputeItemLosses call and read by the RefreshItems that follows.
        /// </summary>
        private Dictionary<ResourceType, int> tradeRoadLossesPerResourceType = new Dictionary<ResourceType, int>();

        protected override int ComputeItemLosses(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            this.tradeRoadLossesPerResourceType.Clear();

            int numberOfLosses = 0;

            for (int tradeRoadIndex = 0; tradeRoadIndex < bombardmentAftermathEmpireInfo.TargetLostTradeRoadsCount; tradeRoadIndex++)
            {
                ref BombardmentAftermathTradeRoadInfo tradeRoadInfo = ref bombardmentAftermathEmpireInfo.TargetLostTradeRoadInfos[tradeRoadIndex];

                int tradeRoadCounter = 0;

                // No trade road is filtered out, so the total equals TargetLostTradeRoadsCount.
                // Example: roads of types X, X and Y give {X: 2, Y: 1} and a total of 3.
                if (this.tradeRoadLossesPerResourceType.TryGetValue(tradeRoadInfo.ResourceType, out tradeRoadCounter))
                {
                    this.tradeRoadLossesPerResourceType[tradeRoadInfo.ResourceType] += 1;
                }
                else
                {
                    this.tradeRoadLossesPerResourceType.Add(tradeRoadInfo.ResourceType, 1);
                }

                numberOfLosses++;
            }

            return numberOfLosses;
        }

        protected override void RefreshItems(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            // The local empire's info is fetched once per refresh and used to resolve the mapper
            // for each resource type.
            ref EmpireInfo localEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            int itemIndex = 0;

            foreach (var freebieTradeRoadLossesPerResourceType in this.tradeRoadLossesPerResourceType)
            {
                BombardmentAftermathScreen_TradeRoadItem tradeRoadItem = null;

				Cyrotor.UI.UIMapper resourceUIMapper = Utils.GameUtils.Resources.GetUIMapper(freebieTradeRoadLossesPerResourceType.Key, ref localEmpireInfo);

                // The search starts at itemIndex so items placed earlier in this pass are not
                // matched again.
                int bombardmentAftermathItemIndex = this.IndexOfAftermathBreakdownItem(resourceUIMapper?.Name ?? StaticString.Empty, itemIndex);

                if (bombardmentAftermathItemIndex >= 0)
                {
                    tradeRoadItem = this.currentItems[bombardmentAftermathItemIndex] as BombardmentAftermathScreen_TradeRoadItem;
                    // The old slot is set to null so the final release pass does not return this
                    // reused item to the pool.
                    this.currentItems[bombardmentAftermathItemIndex] = null;

                    if (tradeRoadItem.UpdateVisibility(freebieTradeRoadLossesPerResourceType.Value))
                    {
                        tradeRoadItem.Refresh(freebieTradeRoadLossesPerResourceType.Value);
                    }
                }
                else
                {
                    tradeRoadItem = this.itemsPool.GetOrCreateItem() as BombardmentAftermathScreen_TradeRoadItem;
					// New items are bound directly to the resource type rather than to a mapper.
					tradeRoadItem.Bind(freebieTradeRoadLossesPerResourceType.Key);

                    if (tradeRoadItem.UpdateVisibility(freebieTradeRoadLossesPerResourceType.Value))
                    {
                        tradeRoadItem.Refresh(freebieTradeRoadLossesPerResourceType.Value);
                    }
                }

                // The item moves to its final slot, and everything from itemIndex on is stale or
                // null.
                this.currentItems.Insert(itemIndex++, tradeRoadItem);
            }

            // Returns items for resource types that no longer have losses.
            this.ReleaseAftermathBreakdownItems(itemIndex);
        }
    }
}
