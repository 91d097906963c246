/*
 * Keeps a UI list of era-star items in step with an array of EraStarInfo, reusing existing items
 * by definition name and drawing or returning the rest through a Pool. The basic Refresh walks the
 * infos in order, moving a matching item or a new pooled one to the next position. It then
 * releases whatever is left past that position and reorders the transforms to match. One overload
 * moves the star of the current gameplay orientation out of the list into a dedicated affinity
 * item, and another also binds or unbinds a catch-up item. The Clear overloads mirror these
 * layers.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
    public static class BindingUtils
    {
        public static class EraStars
        {
            /// <summary>
            /// Mutates the list in place and returns unused items to the caller's pool through ref.
            /// Afterwards the list holds exactly one item per info with a non-negative
            /// PoolAllocationIndex, in array order.
            /// </summary>
            public static void Refresh<TItem>(
                ref Pool<TItem> eraStarItemsPool,
                List<TItem> currentEraStarItems,
                EraStarInfo[] allEraStarInfo)
                where TItem : UIComponent, IEraStarItem
            {
                int eraStarInfoCount = allEraStarInfo.Length;
                int itemIndex = 0;
                for (int eraStarInfoIndex = 0; eraStarInfoIndex < eraStarInfoCount; ++eraStarInfoIndex)
                {
                    ref EraStarInfo eraStarInfo = ref allEraStarInfo[eraStarInfoIndex];
                    if (eraStarInfo.PoolAllocationIndex >= 0)
                    {
                        TItem eraStarItem = null;
                        // The search starts at itemIndex because earlier slots are already placed.
                        // For example, list [B, A] with infos A, B: A is found at 1, nulled and
                        // inserted at 0, giving [A, B, null]. B is then found at 1, nulled and
                        // inserted at 1, giving [A, B, null, null]. Clear from 2 removes the two
                        // nulls.
                        int foundIndex = IndexOf(currentEraStarItems, ref eraStarInfo, itemIndex);
                        if (foundIndex >= 0)
                        {
                            eraStarItem = currentEraStarItems[foundIndex];
                            // Nulling the old slot instead of removing it stops the same item
                            // being matched twice; Clear skips these nulls.
                            currentEraStarItems[foundIndex] = null;
                            eraStarItem.Refresh(ref eraStarInfo);
                        }
                        else
                        {
                            eraStarItem = eraStarItemsPool.GetOrCreateItem(false);
                            eraStarItem.Bind(ref eraStarInfo);
                        }
                        currentEraStarItems.Insert(itemIndex, eraStarItem);
                        ++itemIndex;
                    }
                }
                // Everything from itemIndex on is either a null hole or an item no info asked for;
                // Clear unbinds and releases the latter and trims the list.
                Clear(ref eraStarItemsPool, currentEraStarItems, itemIndex);

                for (int itemSortIndex = 0; itemSortIndex < itemIndex; ++itemSortIndex)
                {
                    currentEraStarItems[itemSortIndex].transform.SetSiblingIndex(itemSortIndex);
                }
            }

            public static void Refresh<TItem>(
                ref Pool<TItem> eraStarItemsPool,
                TItem eraStarAffinityItem,
                GameplayOrientation gameplayOrientation,
                List<TItem> currentEraStarItems,
                EraStarInfo[] allEraStarInfo)
                where TItem : UIComponent, IEraStarItem
            {
                // Runs the full list refresh first, then moves at most one item, because the loop
                // breaks after the first info whose orientation matches and whose item is found.
                Refresh(ref eraStarItemsPool, currentEraStarItems, allEraStarInfo);

                // With GameplayOrientation.None, nothing moves to the affinity item and it keeps
                // whatever it was last bound to.
                if (gameplayOrientation != GameplayOrientation.None)
                {
                    int eraStarInfoCount = allEraStarInfo.Length;
                    for (int eraStarInfoIndex = 0; eraStarInfoIndex < eraStarInfoCount; ++eraStarInfoIndex)
                    {
                        ref EraStarInfo eraStarInfo = ref allEraStarInfo[eraStarInfoIndex];
                        if (   eraStarInfo.PoolAllocationIndex >= 0
                            && eraStarInfo.GameplayOrientation == gameplayOrientation)
                        {
                            int foundIndex = IndexOf(currentEraStarItems, ref eraStarInfo);
                            if (foundIndex >= 0)
                            {
                                TItem eraStarItem = currentEraStarItems[foundIndex];
                                eraStarItem.Unbind();
                                eraStarItemsPool.ReleaseItem(eraStarItem);
                                currentEraStarItems.RemoveAt(foundIndex);

                                // A matching definition name means the affinity item needs only
                                // Refresh; a different name requires a full Bind to the new star.
                                if (eraStarAffinityItem.EraStarDefinitionName == eraStarInfo.EraStarDefinitionName)
                                {
                                    eraStarAffinityItem.Refresh(ref eraStarInfo);
                                }
                                else
                                {
                                    eraStarAffinityItem.Bind(ref eraStarInfo);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            public static void Refresh<TItem, TCatchupItem>(
                ref Pool<TItem> eraStarItemsPool,
                TItem eraStarAffinityItem,
                GameplayOrientation gameplayOrientation,
                List<TItem> currentEraStarItems,
                TCatchupItem eraStarCatchupItem,
                EraStarInfo[] allEraStarInfo,
                ref EraStarCatchupInfo eraStarCatchupInfo)
                where TItem : UIComponent, IEraStarItem
                where TCatchupItem : UIComponent, IEraStarCatchupItem
            {
                Refresh(ref eraStarItemsPool, eraStarAffinityItem, gameplayOrientation, currentEraStarItems, allEraStarInfo);

                // The catch-up item stays shown while it has a level or earns more than
                // FixedPoint.Epsilon points per turn; otherwise it is unbound.
                if (eraStarCatchupInfo.Level > 0 || eraStarCatchupInfo.PointsPerTurn > FixedPoint.Epsilon)
                {
                    if (eraStarCatchupItem.EraStarCatchupDefinitionName != eraStarCatchupInfo.EraStarCatchupDefinitionName)
                    {
                        eraStarCatchupItem.Bind(ref eraStarCatchupInfo);
                    }
                    eraStarCatchupItem.Refresh(ref eraStarCatchupInfo);
                }
                else
                {
                    eraStarCatchupItem.Unbind();
                }
            }

            public static void Clear<TItem>(
                ref Pool<TItem> eraStarItemsPool,
                List<TItem> currentEraStarItems,
                int startingIndex = 0)
                where TItem : UIComponent, IEraStarItem
            {
                // Count is read before the loop, and RemoveRange drops everything from
                // startingIndex, so with startingIndex equal to the count nothing is released or
                // removed.
                int eraStarItemCount = currentEraStarItems.Count;
                for (int itemIndex = startingIndex; itemIndex < eraStarItemCount; ++itemIndex)
                {
                    TItem eraStarItem = currentEraStarItems[itemIndex];
                    if (eraStarItem != null)
                    {
                        eraStarItem.Unbind();
                        eraStarItemsPool.ReleaseItem(eraStarItem);
                    }
                }
                currentEraStarItems.RemoveRange(startingIndex, eraStarItemCount - startingIndex);
            }

            public static void Clear<TItem>(
                ref Pool<TItem> eraStarItemsPool,
                TItem eraStarAffinityItem,
                List<TItem> currentEraStarItems,
                int startingIndex = 0)
                where TItem : UIComponent, IEraStarItem
            {
                Clear(ref eraStarItemsPool, currentEraStarItems, startingIndex);

                eraStarAffinityItem.Unbind();
            }

            public static void Clear<TItem, TCatchupItem>(
                ref Pool<TItem> eraStarItemsPool,
                TItem eraStarAffinityItem,
                List<TItem> currentEraStarItems,
                TCatchupItem eraStarCatchupItem,
                int startingIndex = 0)
                where TItem : UIComponent, IEraStarItem
                where TCatchupItem : UIComponent, IEraStarCatchupItem
            {
                Clear(ref eraStarItemsPool, eraStarAffinityItem, currentEraStarItems, startingIndex);

                eraStarCatchupItem.Unbind();
            }

            /// <summary>
            /// Linear search by definition name from startingIndex that skips the null slots left
            /// by Refresh. It returns the first match, so duplicate names resolve to the earliest
            /// item, and -1 means none.
            /// </summary>
            private static int IndexOf<TItem>(
                List<TItem> currentEraStarItems,
                ref EraStarInfo eraStarInfo,
                int startingIndex = 0)
                where TItem : UIComponent, IEraStarItem
            {
                int eraStarItemCount = currentEraStarItems.Count;
                for (int itemIndex = startingIndex; itemIndex < eraStarItemCount; ++itemIndex)
                {
                    if (   currentEraStarItems[itemIndex] != null
                        && currentEraStarItems[itemIndex].EraStarDefinitionName == eraStarInfo.EraStarDefinitionName)
                    {
                        return itemIndex;
                    }
                }
                return -1;
            }
        }
    }
}
