/*
 * Lists the diplomatic badges whose pending level differs from their current one, one row per
 * changed badge. PostLoad reserves three rows from the sample and caches them. Bind walks the
 * current and pending badge arrays side by side, fills rows in order for each changed badge, hides
 * the rest, and returns whether any badge changed. When more badges change than there are rows, a
 * row is cloned and the cache is re-read. Unbind hides all cached rows, and PreUnload drops the
 * cache.
 */
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Layouts;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DiplomaticBadgeUpdatesTooltipBrick : TooltipBrick
    {
        [SerializeField]
        UITable1D itemsTable;

        [SerializeField]
        DiplomaticBadgeUpdatesTooltipBrick_Item itemSample;

        /// <summary>
        /// Cached rows in hierarchy order. Null before PostLoad and after PreUnload.
        /// </summary>
        DiplomaticBadgeUpdatesTooltipBrick_Item[] allItems;

        #region UIComponent implementation.

        public override void PostLoad()
        {
            base.PostLoad();
            this.itemsTable.UITransform.ReserveChildren(3, this.itemSample.transform, "Item");
            allItems = this.itemsTable.GetComponentsInChildren<DiplomaticBadgeUpdatesTooltipBrick_Item>();
        }

        public override void PreUnload()
        {
            this.allItems = null;
            base.PreUnload();
        }

        public override void Unbind()
        {
            // The null-conditional length lets Unbind run when the cache was never filled or has
            // already been cleared.
            for (int i = 0, length = this.allItems?.Length ?? 0; i < length; i++)
                allItems[i].UITransform.VisibleSelf = false;

            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context)
        {
            if (base.Bind(message, target, context) == false)
                return false;

            var diplomaticDataProvider = target as IDiplomaticBadgesUpdateProvider;
            if (diplomaticDataProvider == null)
                return false;

            // Badges and BadgesUpdates are indexed by badge enum value, and the length of badges
            // drives the loop.
            var badges = diplomaticDataProvider.Badges;
            var badgesUpdates = diplomaticDataProvider.BadgesUpdates;

            if (badges == null || badgesUpdates == null)
                return false;

            // Refresh all updated Badges
            int itemsLength = allItems.Length;
            int badgeCount = badges.Length;
            bool isVisible = false;
            int itemIndex = 0;

            // Example: badges {2,0,1} and updates {2,1,1} differ only at index 1, so row 0 shows
            // badge 1 at level 1 and the other rows are hidden.
            for (int badgeCounter = 0; badgeCounter < badgeCount; badgeCounter++)
            {
                if (badgesUpdates[badgeCounter] != badges[badgeCounter])
                {
                    isVisible = true;

                    // When the cursor passes the cached rows, clones one more row and re-reads the
                    // children so allItems includes it.
                    if (itemsLength <= itemIndex)
                    {
                        Diagnostics.LogWarning($"More items required in DiplomaticBadgesUpdatesTooltipBrick! ({itemsLength+1})");
                        this.itemsTable.UITransform.InstantiateChild(this.itemSample.transform);
                        allItems = this.itemsTable.GetComponentsInChildren<DiplomaticBadgeUpdatesTooltipBrick_Item>();
                    }

                    DiplomaticBadgeUpdatesTooltipBrick_Item item = allItems[itemIndex++];
                    // The array index is cast back to the badge enum, so array order must match
                    // the enum values. The row shows the pending level.
                    item.Refresh((DiplomaticBadge)badgeCounter, badgesUpdates[badgeCounter]);
                    item.UITransform.VisibleSelf = true;
                }
            }

            // Hide remaining items
            for (; itemIndex < itemsLength; itemIndex++)
                allItems[itemIndex].UITransform.VisibleSelf = false;

            return isVisible;
        }

        #endregion UIComponent implementation.
    }
}
