/*
 * Maintains a scrolling list of row widgets, one for each listed module info, keeping rows matched
 * by module name across refreshes and drawing new rows from a pool. Refresh walks the selection's
 * module infos in order and moves each matching existing row to the next filled position, or binds
 * a collapsed pooled row for it. It then releases whatever remains past the filled range. As each
 * row's client, it tracks the most recently expanded row so its growth keeps it in view, and it
 * forwards selection toggles to the menu client given in PostLoad. Load must run before Refresh
 * because it prepares the pool.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ModdingMenu_AllModsList : UIComponent, ModdingMenu_AllModsList_Item.IClient
	{
		#region Fields

		[SerializeField] private UIScrollView itemsScrollview = null;
        [SerializeField] private UITransform itemsGroup = null;
        [SerializeField] private ModdingMenu_AllModsList_Item itemSample = null;

        /// <summary>
        /// Rows not currently shown; Load hands it the group and sample it creates rows from.
        /// </summary>
        private Pool<ModdingMenu_AllModsList_Item> itemsPool = new Pool<ModdingMenu_AllModsList_Item>();
        /// <summary>
        /// Rows in display order; during Refresh, entries past the filled count are leftovers from
        /// the previous pass, and a null marks a leftover that was already moved forward.
        /// </summary>
        private List<ModdingMenu_AllModsList_Item> currentItems = new List<ModdingMenu_AllModsList_Item>();
		/// <summary>
		/// Only this row drives scrolling while it animates, so rows collapsing elsewhere don't
		/// pull the scroll view.
		/// </summary>
		private ModdingMenu_AllModsList_Item lastExpandedItem = null;
		private IModdingMenu client = null;

		#endregion

		#region Methods (exposed)

		public void PostLoad(IModdingMenu client)
		{
			this.client = client;
		}

		public void PreUnload()
		{
			this.client = null;
		}

		/// <summary>
		/// Example with previous rows [A,B,C] and listed modules [C,A]: C is found at 2, nulled and
		/// inserted at 0, giving [C,A,B,null]; A is found at 1, nulled and inserted at 1, giving
		/// [C,A,null,B,null]; ReleaseItems(2) returns B and truncates to [C,A].
		/// </summary>
		public void Refresh(ref ModdingMenu.Selection selection)
		{
			ref PerformanceList<ModdingMenu.ModuleInfo> allModuleInfos = ref selection.AllModuleInfos;
			int itemsPoolIndex = 0;

			for (int i = 0, l = allModuleInfos.Count; i < l; ++i)
			{
				ref ModdingMenu.ModuleInfo moduleInfo = ref allModuleInfos.Data[i];

				if (!moduleInfo.IsListed)
					continue;

                ModdingMenu_AllModsList_Item item = null;
				// The search starts at itemsPoolIndex so rows already placed in this pass are
				// never claimed twice.
				int itemIndex = this.IndexOfItem(moduleInfo.RuntimeModuleInfo.Name, itemsPoolIndex);

				if (itemIndex >= 0)
                {
					item = this.currentItems[itemIndex];
                    this.currentItems[itemIndex] = null;
				}
                else
                {
					item = this.itemsPool.GetOrCreateItem(false);
					// Bind must precede SetExpand because the instant path calls back into the
					// client that Bind stores.
					item.Bind(ref moduleInfo, this);
					item.SetExpand(false, true);
				}

				item.Refresh(ref moduleInfo);
                this.currentItems.Insert(itemsPoolIndex++, item);
			}

			this.ReleaseItems(itemsPoolIndex);
        }

		public void Clear()
        {
            this.ReleaseItems(0);
		}

		#endregion

		#region Methods (ModdingMenu_AllModsList_Item.IClient)

		void ModdingMenu_AllModsList_Item.IClient.OnExpandStarted(ModdingMenu_AllModsList_Item item, bool expanded)
		{
			if (expanded)
			{
				this.lastExpandedItem = item;
			}
			else
			{
				// Collapsing some other row leaves the tracked expanding row in place.
				if (ReferenceEquals(item, this.lastExpandedItem))
				{
					this.lastExpandedItem = null;
				}
			}
        }

		void ModdingMenu_AllModsList_Item.IClient.OnExpandTick(ModdingMenu_AllModsList_Item item)
		{
			if (ReferenceEquals(item, this.lastExpandedItem))
			{
				PositioningUtils.EnsureItemsVisibilityWithScrollview(this.itemsScrollview, item.UITransform);
			}
		}

		void ModdingMenu_AllModsList_Item.IClient.OnExpandCompleted(ModdingMenu_AllModsList_Item item)
        {
			if (ReferenceEquals(item, this.lastExpandedItem))
			{
				this.lastExpandedItem = null;
			}
		}

		void ModdingMenu_AllModsList_Item.IClient.OnSelected(ModdingMenu_AllModsList_Item item, bool value)
        {
			this.client.SetSelected(item.RuntimeModuleInfoName, value);
        }

		#endregion

		#region Methods (internal)

		protected override void Load()
		{
			this.itemsGroup.LoadIfNecessary();
			this.itemSample.LoadIfNecessary();

			base.Load();

			this.itemsPool.Load(this.itemsGroup, this.itemSample);
		}

		protected override void Unload()
		{
			this.itemsPool.Unload();

			base.Unload();
		}

		#endregion

		#region Methods (logic)

		/// <summary>
		/// Null entries are skipped because they are slots whose row was already moved forward.
		/// </summary>
		private int IndexOfItem(StaticString moduleName, int startingIndex)
        {
			for (int i = this.currentItems.Count, s = startingIndex; s < i; ++s)
            {
				ModdingMenu_AllModsList_Item item = this.currentItems[s];

				if (item != null && item.RuntimeModuleInfoName == moduleName)
					return s;
            }

			return -1;
        }

        /// <summary>
        /// Each non-null row from startingIndex on is unbound and returned to the pool, then those
        /// slots are removed; Clear passes 0 to empty the list.
        /// </summary>
        private void ReleaseItems(int startingIndex)
        {
            int itemsCount = this.currentItems.Count;

            for (int i = startingIndex; i < itemsCount; ++i)
            {
                ModdingMenu_AllModsList_Item item = this.currentItems[i];

                if (item != null)
                {
                    item.Unbind();
                    this.itemsPool.ReleaseItem(item);
                }
            }

            this.currentItems.RemoveRange(startingIndex, itemsCount - startingIndex);
        }
        #endregion
    }
}
