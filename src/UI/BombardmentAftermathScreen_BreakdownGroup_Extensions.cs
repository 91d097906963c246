/*
 * Counts the bombarded empire's destroyed districts per constructible category and shows one item
 * per category. ComputeItemLosses fills extensionLossesPerCategory. RefreshItems then walks that
 * dictionary and, for each category, either reuses an existing item matched by the category
 * mapper's name or takes a new one from the pool. It places items in the dictionary's enumeration
 * order and releases whatever is left over.
 */
using System.Collections.Generic;

using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_BreakdownGroup_Extensions : BombardmentAftermathScreen_AbstractBreakdownGroup<BombardmentAftermathEmpireInfo>
    {
        /// <summary>
        /// Cleared and refilled by every ComputeItemLosses call and read by the following
        /// RefreshItems, so the two have to run in that order, as the base Refresh does.
        /// </summary>
        private Dictionary<ConstructibleCategory, int> extensionLossesPerCategory = new Dictionary<ConstructibleCategory, int>();

        protected override int ComputeItemLosses(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            this.extensionLossesPerCategory.Clear();

            int numberOfLosses = 0;

            for (int districtInfoIndex = 0; districtInfoIndex < bombardmentAftermathEmpireInfo.DistrictCount; districtInfoIndex++)
            {
                ref BombardmentAftermathDistrictInfo districtInfo = ref bombardmentAftermathEmpireInfo.Districts[districtInfoIndex];

                // Only valid, destroyed districts count as losses.
                if (!districtInfo.EntityGUID.IsValid || !districtInfo.IsDestroyed)
                {
                    continue;
                }

                var constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(districtInfo.ConstructibleDefinitionName);

                // Districts whose definition can't be found are neither tallied nor counted, so
                // the returned total always equals the sum of the category counts.
                if (constructibleDefinition == null)
                {
                    continue;
                }

                int constructibleCategoryCounter = 0;

                // Example: three destroyed districts, two in category A and one in B, give {A: 2,
                // B: 1} and a return value of 3.
                if (this.extensionLossesPerCategory.TryGetValue(constructibleDefinition.Category, out constructibleCategoryCounter))
                {
                    this.extensionLossesPerCategory[constructibleDefinition.Category] += 1;
                }
                else
                {
                    this.extensionLossesPerCategory.Add(constructibleDefinition.Category, 1);
                }

                numberOfLosses++;
            }

            return numberOfLosses;
        }

        protected override void RefreshItems(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            int itemIndex = 0;

            foreach (var freebieConstructibleLossesPerCategory in this.extensionLossesPerCategory)
            {
                AftermathBreakdownItem item = null;

                Cyrotor.UI.UIMapper constructibleCategoryUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(freebieConstructibleLossesPerCategory.Key);

                // The search starts at itemIndex, so items already placed in earlier slots are
                // never matched twice.
                int bombardmentAftermathItemIndex = this.IndexOfAftermathBreakdownItem(constructibleCategoryUIMapper?.Name ?? StaticString.Empty, itemIndex);

                if (bombardmentAftermathItemIndex >= 0)
                {
                    item = this.currentItems[bombardmentAftermathItemIndex] as AftermathBreakdownItem;
                    // The old slot is set to null so the release pass at the end doesn't return
                    // this reused item to the pool.
                    this.currentItems[bombardmentAftermathItemIndex] = null;

                    if (item.UpdateVisibility(freebieConstructibleLossesPerCategory.Value))
                    {
                        item.Refresh(freebieConstructibleLossesPerCategory.Value);
                    }
                }
                else
                {
                    item = this.itemsPool.GetOrCreateItem() as AftermathBreakdownItem;
                    // A new item is bound to the category's mapper with a picto-sized image.
                    item.Bind(AftermathBreakdownItemType.ConstructibleCategory, constructibleCategoryUIMapper, DataUtils.ImageSize.Picto);

                    if (item.UpdateVisibility(freebieConstructibleLossesPerCategory.Value))
                    {
                        item.Refresh(freebieConstructibleLossesPerCategory.Value);
                    }
                }

                // Inserting at itemIndex moves the item to its final place. Everything from
                // itemIndex on is either stale or null.
                this.currentItems.Insert(itemIndex++, item);
            }

            // Releases the stale items that were not matched in this pass and trims the list.
            this.ReleaseAftermathBreakdownItems(itemIndex);
        }
    }
}
