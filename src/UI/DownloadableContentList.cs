/*
 * Shows DLCs from the distribution service as a tabbed list of pooled item views, one tab per
 * content type. PostLoad builds the tab views and keeps the framework service. Each Refresh walks
 * the Mercury service, counts the listed DLCs per tab, binds only the current tab's DLCs to items
 * (reused by identifier or taken from the pool), and releases the rest. Items report back through
 * the item client interface: expansion is handled here as an accordion, activation requests go to
 * Client, and store clicks go to the framework service.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using DownloadableContentAccessibility = Cyrotor.Mercury.DigitalDistribution.DownloadableContentAccessibility;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Presents the list of DLCs.
	/// </summary>
	public class DownloadableContentList : UIComponent, DownloadableContentList_Item.IClient
	{
		/// <summary>
		/// Observes the object owning this list of DLCs.
		/// </summary>
		public interface IClient
		{
			/// <summary>
			/// Called on every DLC that requests an toggle (activate/deactivate).
			/// </summary>
			void OnActivationRequested (DownloadableContentIdentifier identifier, bool activate);
			/// <summary>
			/// Called when the client needs to update the information in its owned list.
			/// </summary>
			void OnRefreshRequested ();
		}

		/// <summary>
		/// Values double as indexes into tabItemPerTab and itemsCountPerTab; Count is both the
		/// number of tabs and the no-tab value that GetTab returns for unknown types.
		/// </summary>
		[CanGenerateUIMapper(Prefix = "DownloadableContentList")]
		public enum Tabs
		{
			Expansions,
			AddOns,
			Updates,
			[ExcludeFromUIMapperGeneration]
			Count
		}
		
		/// <summary>
		/// The client that handles interaction with this list.
		/// </summary>
		[NonSerialized]
		public IClient Client;

		[Header("Tabs")]
		[SerializeField]
		private UITransform tabsGroup = null;
		[SerializeField]
		private DownloadableContentList_Tab tabSample = null;
		/// <summary>
		/// Filled by BindAllTabs, with entry i bound to (Tabs)i; Refresh indexes this array and
		/// itemsCountPerTab, so it needs PostLoad to have run first.
		/// </summary>
		private DownloadableContentList_Tab[] tabItemPerTab = null;
		private int[] itemsCountPerTab = null;

		[Header("List")]

		[SerializeField]
		private UITransform listContentGroup = null;

		[SerializeField]
		private UITransform dlcItemsGroup = null;
		[SerializeField]
		private DownloadableContentList_Item dlcItemSample = null;
		private Pool<DownloadableContentList_Item> itemsPool = default;
		[SerializeField]
		private UITransform emptyListContent = null;

		private Tabs currentTab = Tabs.Count;

		/// <summary>
		/// Items bound for the current tab, kept in service order and matching their sibling order;
		/// Refresh may leave null slots part-way through but removes them before it returns.
		/// </summary>
		private List<DownloadableContentList_Item> allDlcItems = new List<DownloadableContentList_Item>();

		private Cyrotor.Framework.DigitalDistribution.IDownloadableContentService downloadableContentService = null;

		public void PostLoad (Cyrotor.Framework.DigitalDistribution.IDownloadableContentService downloadableContentService)
		{
			this.BindAllTabs();
			this.downloadableContentService = downloadableContentService;
		}

		public void PreUnload ()
		{
			this.downloadableContentService = null;
			this.UnbindAllTabs();
		}

		/// <summary>
		/// With a session, only DLCs whose bit is set in the session's "dlcs" metadata are listed,
		/// and they get the IsDlcCreator failure; without one, every non-hidden DLC is listed.
		/// </summary>
		public void Refresh (Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService dlcService, Cyrotor.Framework.Session.Session session = null)
		{
			// Setup before binding dlc items //
			int tabCount = tabItemPerTab.Length;
			Array.Clear(itemsCountPerTab, 0, tabCount);
			int boughtMods = session?.Metadata.GetMetadata("dlcs", 0) ?? 0;

			// Bind dlc items //
			int allDlcItemIndex = 0;
			foreach (Cyrotor.Mercury.DigitalDistribution.DownloadableContent dlc in dlcService)
			{
				// This is an equality test, not a flag test: only display flags exactly equal to
				// Hidden skip the DLC.
				if (dlc.DisplayFlags == DownloadableContentDisplayFlags.Hidden)
					continue;

				UIDownloadableContentFailures failures = FindActivableFailures(dlc);
				if (session != null)
				{
					// Check that the DLC is owned by the player. 
					// Even if DLC is Installed and Subscribed does not mean the player owns it.
					bool isDlcCreator = (boughtMods & (1 << dlc.Number)) != default;
					if (!isDlcCreator)
						continue;

					// This flag hides the activate toggle in the item's Refresh.
					failures |= UIDownloadableContentFailures.IsDlcCreator;
				}

				Tabs tab = this.GetTab(dlc.Type);
				if (tab == Tabs.Count)
				{
					Diagnostics.LogError(string.Format(
						"Could not find tab for the dlc: {0} {1}", dlc.Name, dlc.Number
					));
					continue;
				}

				int currentTab = (int)tab;
				// Counted before the current-tab check, so every tab shows its total.
				this.itemsCountPerTab[currentTab] += 1;

				if ((int)this.currentTab != currentTab)
					continue;

				DownloadableContentList_Item dlcItem = null;

				// Only slots from allDlcItemIndex on are searched, since earlier slots hold this
				// pass's items. Nulling the old slot lets each previous item be reused once, so a
				// duplicate identifier gets a fresh pool item.
				int downloadableContentIndex = this.IndexOfItem(dlc.DownloadableContentIdentifier, allDlcItemIndex);
				if (downloadableContentIndex >= 0)
				{
					dlcItem = this.allDlcItems[downloadableContentIndex];
					this.allDlcItems[downloadableContentIndex] = null;
				}
				else
				{
					// Only new items are bound and collapsed; reused ones keep their binding and
					// expand state.
					dlcItem = this.itemsPool.GetOrCreateItem();

					dlcItem.Bind(dlc);
					dlcItem.SetExpand(false, true);
					dlcItem.UITransform.VisibleSelf = true;
				}

				bool isActivated = ((dlc.Accessibility & DownloadableContentAccessibility.Available) == DownloadableContentAccessibility.Available);
				dlcItem.Refresh(isActivated, failures, dlc);

				dlcItem.transform.SetSiblingIndex(allDlcItemIndex);
				// Inserting at the running index pushes unmatched old items and nulled slots past
				// the new sequence, where ReleaseItems picks them up.
				this.allDlcItems.Insert(allDlcItemIndex++, dlcItem);
			}
			this.ReleaseItems(allDlcItemIndex);

			// Refresh presentation //
			bool hasDlcItems = allDlcItemIndex > 0;
			// Counts only the current tab, so an empty tab shows the empty content even if other
			// tabs have DLCs.
			this.listContentGroup.VisibleSelf = hasDlcItems;
			this.emptyListContent.VisibleSelf = !hasDlcItems;

			for (int currentTab = 0; currentTab < tabCount; ++currentTab)
				this.tabItemPerTab[currentTab].Refresh(this.itemsCountPerTab[currentTab]);
		}

		public void Clear ()
		{
			this.ReleaseItems();
		}

		public void ReduceAllItems ()
		{
			// Direct iteration works because Refresh leaves no null slots.
			int allDlcItemCount = this.allDlcItems.Count;
			for (int allDlcItemIndex = 0; allDlcItemIndex < allDlcItemCount; ++allDlcItemIndex)
			{
				DownloadableContentList_Item item = this.allDlcItems[allDlcItemIndex];
				item.SetExpand(false, true);
			}
		}

		#region DownloadableContentList_Item.IClient implementation

		void DownloadableContentList_Item.IClient.ExpandRequested(DownloadableContentList_Item item, bool expand)
		{
			// The requesting item gets the requested state and every other item collapses, all
			// animated; collapsing one item therefore collapses all of them.
			int allDlcItemCount = this.allDlcItems.Count;
			for (int allDlcItemIndex = 0; allDlcItemIndex < allDlcItemCount; ++allDlcItemIndex)
			{
				DownloadableContentList_Item currentItem = this.allDlcItems[allDlcItemIndex];
				currentItem.SetExpand(expand && currentItem == item, false);
			}
		}

		void DownloadableContentList_Item.IClient.ActivationRequested(DownloadableContentList_Item item, bool activate)
		{
			this.Client?.OnActivationRequested(item.DownloadableContentIdentifier, activate);
		}

		void DownloadableContentList_Item.IClient.OpenPurchaseOverlay (DownloadableContentList_Item item)
		{
			// Uses the framework service kept by PostLoad and cleared by PreUnload.
			this.downloadableContentService.OpenPurchaseOverlay(item.DownloadableContentIdentifier);
		}
		#endregion

		protected override void Load()
		{
			this.dlcItemsGroup.LoadIfNecessary();
			this.dlcItemSample.LoadIfNecessary();

			base.Load();

			// The pool is set up after base.Load, with callbacks that attach this list as each
			// item's client, hiding the item at first, and later detach it.
			this.itemsPool.Load(this.dlcItemsGroup, this.dlcItemSample, this.LoadItem, this.UnloadItem);
		}

		protected override void Unload()
		{
			this.itemsPool.Unload();

			base.Unload();
		}

		/// <summary>
		/// Flags add up: a DLC that is neither installed nor subscribed yields NotInstalled |
		/// NotSubscribed, and None means activable.
		/// </summary>
		private static UIDownloadableContentFailures FindActivableFailures (Cyrotor.Mercury.DigitalDistribution.DownloadableContent dlc)
		{
			UIDownloadableContentFailures failures = UIDownloadableContentFailures.None;

			if (!dlc.DynamicActivationEnabled)
				failures |= UIDownloadableContentFailures.MissingDynamicActivationSupport;

			DownloadableContentAccessibility accessibility = dlc.Accessibility;
			if ((accessibility & DownloadableContentAccessibility.Installed) == default)
				failures |= UIDownloadableContentFailures.NotInstalled;
			if ((accessibility & DownloadableContentAccessibility.Subscribed) == default)
				failures |= UIDownloadableContentFailures.NotSubscribed;

			return failures;
		}

		private void LoadItem(DownloadableContentList_Item item)
		{
			item.Client = this;
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadItem (DownloadableContentList_Item item)
		{
			item.Client = null;
		}

		private void BindAllTabs()
		{
			int tabCount = (int)Tabs.Count;

			// Ensures one child per tab, built from the sample, then collects them; tab views are
			// matched to Tabs values by child order.
			this.tabsGroup.ReserveChildren(tabCount, this.tabSample.transform, "Item");
			this.tabItemPerTab = this.tabsGroup.GetComponentsInChildren<DownloadableContentList_Tab>();

			for (int currentTab = 0; currentTab < tabCount; ++currentTab)
			{
				DownloadableContentList_Tab tab = this.tabItemPerTab[currentTab];
				tab.Bind((Tabs)currentTab);
				tab.SwitchOn += Tab_SwitchOn;
			}
            // Each PostLoad resets the selection to Expansions.
            this.currentTab = Tabs.Expansions;
            this.RefreshTabStates();

			this.itemsCountPerTab = new int[tabCount];
		}

        private void UnbindAllTabs()
        {
            // A list that was never bound has a null array, which gives zero iterations.
            int tabCount = this.tabItemPerTab?.Length ?? default;

            for (int currentTab = 0; currentTab < tabCount; ++currentTab)
            {
                DownloadableContentList_Tab tab = this.tabItemPerTab[currentTab];
                tab.UITransform.VisibleSelf = false;
                tab.Unbind();
                tab.SwitchOn -= Tab_SwitchOn;
            }
        }

        private void RefreshTabStates()
		{
			int tabCount = this.tabItemPerTab?.Length ?? default;
			for (int currentTab = 0; currentTab < tabCount; ++currentTab)
			{
				DownloadableContentList_Tab tab = this.tabItemPerTab[currentTab];
				tab.State = tab.Tab == this.currentTab;
			}
		}

		private int IndexOfItem (DownloadableContentIdentifier downloadableContentIdentifier, int startingIndex = default)
		{
			int allDlcItemCount = this.allDlcItems.Count;
			for (int allDlcItemIndex = startingIndex; allDlcItemIndex < allDlcItemCount; ++allDlcItemIndex)
			{
				DownloadableContentList_Item current = this.allDlcItems[allDlcItemIndex];
				if (current == null)
					continue;
				if (current.DownloadableContentIdentifier != downloadableContentIdentifier)
					continue;

				return allDlcItemIndex;
			}
			return -1;
		}

		/// <summary>
		/// Hides, unbinds and pools each non-null item from startingIndex on, then removes those
		/// slots; the default of 0, as used by Clear, empties the list.
		/// </summary>
		private void ReleaseItems (int startingIndex = default)
		{
			int allDlcCount = this.allDlcItems.Count;
			for (int allDlcItemIndex = startingIndex; allDlcItemIndex < allDlcCount; ++allDlcItemIndex)
			{
				DownloadableContentList_Item item = this.allDlcItems[allDlcItemIndex];
				if (item == null)
					continue;

				item.UITransform.VisibleSelf = false;
				item.Unbind();
				this.itemsPool.ReleaseItem(item);
			}

			this.allDlcItems.RemoveRange(startingIndex, allDlcCount - startingIndex);
		}

		private void Tab_SwitchOn (Tabs tab)
		{
			// Items are not rebuilt here; that waits for the next Refresh, which Client is asked
			// for through OnRefreshRequested.
			this.currentTab = tab;
			this.RefreshTabStates();
			this.Client?.OnRefreshRequested();
		}

		private Tabs GetTab (DownloadableContentType dlcType)
		{
			switch (dlcType)
			{
				case DownloadableContentType.Expansion:
					return Tabs.Expansions;
				case DownloadableContentType.Addon:
					return Tabs.AddOns;
				case DownloadableContentType.Update:
					return Tabs.Updates;
				default:
					// Unknown types return Count, which Refresh logs again before skipping the
					// DLC.
					Diagnostics.LogError(string.Format(
						"Could not get tab for dlc type: {0}", dlcType)
					);
					return Tabs.Count;
			}
		}
	}
}
