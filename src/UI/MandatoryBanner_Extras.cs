/*
 * Keeps a pooled list of item views for the active mandatories that remain after the center and
 * peripheral slots, and reuses an item whose mandatory type is already shown instead of rebinding
 * a new one. PostLoad must run before Refresh, because it creates the item sample and loads the
 * pool. PreUnload unloads that pool. Refresh reads the shared index from the owner onward and
 * sorts the resulting items by priority.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryBanner_Extras : Cyrotor.UI.Windows.UIShowable
    {
        [SerializeField]
        private UITransform itemsTable;

        /// <summary>
        /// Not serialized: it is built in PostLoad as a clone of the external sample, and only when
        /// it is still null, so later PostLoad calls reuse the same clone.
        /// </summary>
        [NonSerialized]
        private MandatoryBanner_Item itemSample;

        private Pool<MandatoryBanner_Item> itemsPool;

        /// <summary>
        /// List of currently displayed mandatories items.
        /// </summary>
        private List<MandatoryBanner_Item> currentItems = new List<MandatoryBanner_Item>();

        /// <summary>
        /// Number of current active extra items.
        /// </summary>
        public int NumberOfItems
        {
            get
            {
                return this.currentItems.Count;
            }
        }

        /// <summary>
        /// Called at PostLoad level.
        /// </summary>
        public void PostLoad(MandatoryBanner_Item externalSample)
        {
            if (this.itemSample == null)
            {
                this.itemSample = UITransform.InstantiateChild(externalSample.transform).GetComponent<MandatoryBanner_Item>();

                this.itemSample.LoadIfNecessary();

                // Extras are drawn at three quarters of the peripheral item size on X and Y, with
                // Z left at 1.
                this.itemSample.UITransform.LocalScale = new Vector3(0.75f, 0.75f, 1.0f);
                this.itemSample.UITransform.PivotYAnchor = this.itemSample.UITransform.PivotYAnchor.SetAttach(true).SetPercent(0.5f);
            }

            // The pool is loaded on every PostLoad call, even when the sample already exists.
            this.itemsPool.Load(this.itemsTable, this.itemSample);
        }

        /// <summary>
        /// Called at PreUnload level.
        /// </summary>
        public void PreUnload()
        {
            this.itemsPool.Unload();
        }

        /// <summary>
        /// Refresh current extra mandatories list.
        /// </summary>
        public void Refresh(System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories, ref int index)
        {
            int currentNumberOfActiveItems = 0;

            // The loop runs to the end of the collection, so every remaining active mandatory
            // becomes an extra and the shared index ends at the count.
            for (int count = allMandatories.Count; index < count; index++)
            {
                Mandatory mandatory = allMandatories[index];

                if (mandatory.IsActive)
                {
                    MandatoryBanner_Item item = null;
                    // The search starts past the slots already filled in this pass, so an item
                    // placed earlier is never matched twice.
                    int currentItemIndex = IndexOfItem(mandatory, currentNumberOfActiveItems);

                    if (currentItemIndex >= 0)
                    {
                        item = this.currentItems[currentItemIndex];
                        // Nulling the old slot keeps the list length stable and tells ReleaseItems
                        // to skip this item. Example: with [A,B] and active B then C, B moves to
                        // give [B,A,null], C is new giving [B,C,A,null], and ReleaseItems(2) frees
                        // A and trims to [B,C].
                        this.currentItems[currentItemIndex] = null;
                    }
                    else
                    {
                        item = this.itemsPool.GetOrCreateItem(false);
                        item.Bind(mandatory);
                        item.Show(false);
                    }

                    item.Refresh(mandatory);

                    this.currentItems.Insert(currentNumberOfActiveItems++, item);
                }
            }

            ReleaseItems(currentNumberOfActiveItems);

            // Uses the items' priority comparison, so lower priority values come first.
            this.currentItems.Sort();

            for (int i = 0; i < currentNumberOfActiveItems; i++)
            {
                // Hierarchy order follows the sorted list, starting at sibling index 1 rather than
                // 0.
                this.currentItems[i].transform.SetSiblingIndex(i + 1);
            }
        }

        /// <summary>
        /// Clear all (active) items.
        /// </summary>
        public void Clear()
        {
            ReleaseItems(0);
        }

        public MandatoryBanner_Item GetCurrentItemAt(int index)
        {
            return this.currentItems[index];
        }

        /// <summary>
        /// Get the index by type.
        /// </summary>
        private int IndexOfItem(Mandatory mandatory, int startingIndex)
        {
            Type type = mandatory.GetType();

            for (int itemCount = this.currentItems.Count, i = startingIndex; i < itemCount; i++)
            {
                MandatoryBanner_Item item = this.currentItems[i];

                if (item != null && item.MandatoryType == type)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Unbind and release mandatories starting from `startingIndex`.
        /// </summary>
        private void ReleaseItems(int startingIndex)
        {
            int itemCount = this.currentItems.Count;

            for (int i = startingIndex; i < itemCount; i++)
            {
                MandatoryBanner_Item item = this.currentItems[i];

                if (item != null)
                {
                    item.Unbind();
                    this.itemsPool.ReleaseItem(item);
                }
            }

            // Also drops the null placeholders that were left by moved items.
            this.currentItems.RemoveRange(startingIndex, itemCount - startingIndex);
        }
    }
}
