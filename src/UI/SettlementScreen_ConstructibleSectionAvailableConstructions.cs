/*
 * Shows the available constructions for one constructible section in a scroll view laid out by a
 * 2D table. Bind sets the section. Refresh takes one filtered info list per section and reconciles
 * the pooled items with that section's entries by definition name: reused items keep their
 * binding, new ones are bound with the parent panel and the screen, every item is refreshed and
 * placed at its entry's position, and leftovers go back to the pool. PostLoad must run before
 * Refresh, because new items bind with the stored screen and panel and the height calculation
 * reads the screen. The table layout is switched off during bulk changes and back on afterwards.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_ConstructibleSectionAvailableConstructions : UIShowable
	{
		[NonSerialized]
		private ConstructibleSection constructibleSection = ConstructibleSection.Undefined;

		private ISettlementScreen settlementScreen;

		private SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel;

		private Pool<AvailableConstructionItem> itemsPool;

		private List<AvailableConstructionItem> currentItems = new List<AvailableConstructionItem>();

		[UnityEngine.SerializeField]
		private UIScrollView itemsScrollview;

		[UnityEngine.SerializeField]
		private UITable2D itemsLayout;

		[UnityEngine.SerializeField]
		private AvailableConstructionItem itemSample;

		public bool IsBoundTo(ConstructibleSection constructibleSection)
		{
			return this.constructibleSection == constructibleSection;
		}

		public void PostLoad(ISettlementScreen settlementScreen, SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel)
		{
			this.settlementScreen = settlementScreen;
			this.availableConstructionsPanel = availableConstructionsPanel;
			// The table layout is switched off while the pool creates twelve items and is switched
			// back on afterwards.
			itemsLayout.enabled = false;
			itemsPool.ReserveItems(12);
			itemsLayout.enabled = true;
		}

		public void PreUnload()
		{
			settlementScreen = null;
			this.availableConstructionsPanel = null;
		}

		public void OnPresentationStarted()
		{
		}

		public void OnPresentationShuttingDown()
		{
		}

		public void Bind(SettlementCursorSnapshot.Data settlementData, ConstructibleSection constructibleSection)
		{
			this.constructibleSection = constructibleSection;
			// The scroll position is reset vertically whenever a section is bound.
			itemsScrollview.ResetVertically(false);
		}

		public void Unbind()
		{
			constructibleSection = ConstructibleSection.Undefined;
			ReleaseItems();
		}

		public void Refresh(ListOfStruct<AvailableConstructionInfo>[] filteredAvailableConstructionInfos)
		{
			itemsLayout.enabled = false;
			// A null list for the section gives zero entries, so Refresh releases every current
			// item.
			int infoCount = filteredAvailableConstructionInfos[(int)constructibleSection]?.Length ?? 0;
			int itemCount = 0;
			for (int i = 0; i < infoCount; i++)
			{
				// The entry is taken by reference and passed by reference to both Bind and
				// Refresh.
				ref AvailableConstructionInfo constructionInfo = ref filteredAvailableConstructionInfos[(int)constructibleSection].Data[i];
				AvailableConstructionItem availableConstructionItem = null;
				// Entries below itemCount are already placed. An existing item found further on is
				// taken out of its old slot, leaving null, and is inserted at itemCount.
				int existingIndex = IndexOfItem(constructionInfo.ConstructibleDefinitionName, itemCount);
				if (existingIndex >= 0)
				{
					availableConstructionItem = currentItems[existingIndex];
					currentItems[existingIndex] = null;
				}
				else
				{
					availableConstructionItem = itemsPool.GetOrCreateItem();
					availableConstructionItem.Bind(ref constructionInfo, availableConstructionsPanel, settlementScreen);
					availableConstructionItem.UITransform.VisibleSelf = true;
				}
				// Every item is refreshed, but only new items are bound.
				availableConstructionItem.Refresh(ref constructionInfo);
				// Each item's sibling index is set to its entry's position, so the displayed order
				// follows the filtered list without sorting.
				availableConstructionItem.transform.SetSiblingIndex(itemCount);
				currentItems.Insert(itemCount++, availableConstructionItem);
			}
			ReleaseItems(itemCount);
			itemsLayout.enabled = true;
			RefreshDroplistMaximumHeight();
		}

		public void ChangeViewingMode(SettlementScreen_AvailableConstructionsPanel.ViewingMode viewingMode, bool instant = false)
		{
			itemsLayout.enabled = false;
			int count = currentItems.Count;
			for (int i = 0; i < count; i++)
			{
				// Every current item switches viewing mode while the layout is off.
				currentItems[i].ChangeViewingMode(viewingMode, instant);
			}
			itemsLayout.enabled = true;
		}

		public void ResetScrollview()
		{
			itemsScrollview.ResetVertically(false);
		}

		protected override void Load()
		{
			itemSample.LoadIfNecessary();
			base.Load();
			itemsPool.Load(itemsLayout, itemSample, LoadItem, UnloadItem);
		}

		protected override void Unload()
		{
			itemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// Items are released before the base hide completes.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			ReleaseItems();
			base.OnEndHide(instant);
		}

		protected override void OnTransformGlobalPositionChanged()
		{
			RefreshDroplistMaximumHeight();
		}

		private void LoadItem(AvailableConstructionItem item)
		{
			item.LoadIfNecessary();
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadItem(AvailableConstructionItem item)
		{
		}

		private void RefreshDroplistMaximumHeight()
		{
			float maxHeight = settlementScreen.MaximumHeight - (itemsScrollview.UITransform.GlobalRect.y - settlementScreen.RightPanelsParent.GlobalRect.y);
			// Clamped at zero: a maximum of 500 with the scroll view 650 below the parent gives
			// -150, which becomes 0.
			itemsScrollview.MaxHeight = Mathf.Max(0f, maxHeight);
		}

		private int IndexOfItem(StaticString definitionName, int startingIndex)
		{
			int count = currentItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				AvailableConstructionItem availableConstructionItem = currentItems[i];
				if (!(availableConstructionItem == null) && availableConstructionItem.IsBoundTo(definitionName))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The default of 0 releases every item; Unbind and OnEndHide call it that way.
		/// </summary>
		private void ReleaseItems(int startingIndex = 0)
		{
			int count = currentItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				AvailableConstructionItem availableConstructionItem = currentItems[i];
				if (!(availableConstructionItem == null))
				{
					availableConstructionItem.UITransform.VisibleSelf = false;
					availableConstructionItem.Unbind();
					itemsPool.ReleaseItem(availableConstructionItem);
				}
			}
			// Removes every entry from startingIndex on, including null slots left by reused
			// items.
			currentItems.RemoveRange(startingIndex, count - startingIndex);
		}
	}
}
