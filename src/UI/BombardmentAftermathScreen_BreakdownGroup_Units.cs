/*
 * Counts dead units of the target empire across all its unit collections, grouped by unit class
 * name, and shows one item per class. A unit is skipped when its GUID is invalid, it is not dead,
 * its definition is missing or its class name is empty. RefreshItems keys items directly by class
 * name. It reuses a matching item or binds a new pool item to that class's mapper, and then
 * releases the leftovers.
 */
using System.Collections.Generic;

using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_BreakdownGroup_Units : BombardmentAftermathScreen_AbstractBreakdownGroup<BombardmentAftermathEmpireInfo>
    {
        /// <summary>
        /// Cleared and refilled by ComputeItemLosses and read by the following RefreshItems.
        /// </summary>
        private Dictionary<StaticString, int> unitLossesPerClass = new Dictionary<StaticString, int>();

        protected override int ComputeItemLosses(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            this.unitLossesPerClass.Clear();

            int numberOfLosses = 0;

            for (int collectionIndex = 0; collectionIndex < bombardmentAftermathEmpireInfo.CollectionCount; collectionIndex++)
            {
                ref BombardmentAftermathUnitCollectionInfo unitCollectionInfo = ref bombardmentAftermathEmpireInfo.Collections[collectionIndex];

                // A collection with a null Units array counts as empty.
                int unitInfoCount = unitCollectionInfo.Units != null ? unitCollectionInfo.Units.Length : 0;

                for (int unitInfoIndex = 0; unitInfoIndex < unitInfoCount; unitInfoIndex++)
                {
                    ref BombardmentAftermathUnitInfo unitInfo = ref unitCollectionInfo.Units[unitInfoIndex];

                    if (!unitInfo.EntityGUID.IsValid || !unitInfo.IsDead)
                    {
                        continue;
                    }

                    var unitDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(unitInfo.ConstructibleDefinitionName);

                    if (unitDefinition == null)
                    {
                        continue;
                    }

                    StaticString unitClassName = unitDefinition.UnitClassName;

                    // Units whose class name is missing are left out of both the tally and the
                    // total.
                    if (StaticString.IsNullOrEmpty(unitClassName))
                    {
                        continue;
                    }

                    int unitClassCounter = 0;

                    // Example: one collection with two dead class-K units, and another with one
                    // dead and one living class-K unit, give {K: 3} and a total of 3.
                    if (this.unitLossesPerClass.TryGetValue(unitClassName, out unitClassCounter))
                    {
                        this.unitLossesPerClass[unitClassName] += 1;
                    }
                    else
                    {
                        this.unitLossesPerClass.Add(unitClassName, 1);
                    }

                    numberOfLosses++;
                }
            }

            return numberOfLosses;
        }

        protected override void RefreshItems(ref BombardmentAftermathEmpireInfo bombardmentAftermathEmpireInfo)
        {
            int itemIndex = 0;

            foreach (var freebieUnitLossesPerClass in this.unitLossesPerClass)
            {
                AftermathBreakdownItem item = null;

                // Items are matched by the class name itself. The search starts at itemIndex so
                // items already placed are skipped.
                int bombardmentAftermathItemIndex = this.IndexOfAftermathBreakdownItem(freebieUnitLossesPerClass.Key, itemIndex);

                if (bombardmentAftermathItemIndex >= 0)
                {
                    item = this.currentItems[bombardmentAftermathItemIndex] as AftermathBreakdownItem;
                    // The old slot is set to null so the final release pass keeps this reused
                    // item.
                    this.currentItems[bombardmentAftermathItemIndex] = null;

                    if (item.UpdateVisibility(freebieUnitLossesPerClass.Value))
                    {
                        item.Refresh(freebieUnitLossesPerClass.Value);
                    }
                }
                else
                {
                    item = this.itemsPool.GetOrCreateItem() as AftermathBreakdownItem;

                    // A mapper is only looked up when a new item is needed. It is bound with a
                    // small image.
                    Cyrotor.UI.UIMapper unitClassUIMapper = Utils.DataUtils.GetUIMapper(freebieUnitLossesPerClass.Key);

                    item.Bind(AftermathBreakdownItemType.UnitClass, unitClassUIMapper, DataUtils.ImageSize.Small);

                    if (item.UpdateVisibility(freebieUnitLossesPerClass.Value))
                    {
                        item.Refresh(freebieUnitLossesPerClass.Value);
                    }
                }

                // The item moves to its final slot, and everything from itemIndex on is stale or
                // null.
                this.currentItems.Insert(itemIndex++, item);
            }

            // Returns items for classes that no longer have losses.
            this.ReleaseAftermathBreakdownItems(itemIndex);
        }
    }
}
