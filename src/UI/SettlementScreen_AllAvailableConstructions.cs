/*
 * Lists a settlement's available constructions in one collapsible section item per construction
 * section, inside a scroll view. PostLoad creates and binds five section items once, sorts them by
 * each section's UI mapper priority, and orders the table to match. Refresh then receives one
 * filtered construction list per section index. It shows or refreshes each matching item, limits
 * the scroll view height to the room left in the settlement screen, and updates the "no
 * construction" message. PreUnload unbinds and releases the items.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Graphics.Modding;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Text.Events;
using Cyrotor.UI.Events;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_AllAvailableConstructions : UIShowable
	{
		/// <summary>
		/// Both references are stored before the items are reserved, because each section item
		/// receives them in its own PostLoad.
		/// </summary>
		public void PostLoad(ISettlementScreen settlementScreen, SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel)
		{
			this.settlementScreen = settlementScreen;
			this.availableConstructionsPanel = availableConstructionsPanel;
			ReserveConstructibleSectionItems();
		}

		/// <summary>
		/// ReleaseConstructibleSectionItems does not use the cleared references, so clearing them
		/// first is harmless.
		/// </summary>
		public void PreUnload()
		{
			settlementScreen = null;
			availableConstructionsPanel = null;
			ReleaseConstructibleSectionItems();
		}

		public void OnPresentationStarted()
		{
		}

		public void OnPresentationShuttingDown()
		{
		}

		/// <summary>
		/// Only opens every section's construction scroll view. The settlement data itself is not
		/// read here.
		/// </summary>
		public void Bind(SettlementCursorSnapshot.Data settlementData)
		{
			for (int i = 0; i < constructibleSectionItems.Length; i++)
			{
				constructibleSectionItems[i].ExpandAvailableConstructionScrollview(true, true);
			}
		}

		public void Unbind()
		{
			for (int i = 0; i < constructibleSectionItems.Length; i++)
			{
				constructibleSectionItems[i].Clear();
			}
		}

		/// <summary>
		/// The array is indexed by the ConstructibleSection value.
		/// </summary>
		public void Refresh(ListOfStruct<AvailableConstructionInfo>[] filteredAvailableConstructionInfos)
		{
			RefreshConstructibleSections(filteredAvailableConstructionInfos);
			RefreshDroplistMaximumHeight();
			// The "no construction" message depends only on the list at index 0 being empty.
			bool visibleSelf = filteredAvailableConstructionInfos[0].Length > 0;
			noAvailableConstruction.UITransform.VisibleSelf = !visibleSelf;
			// In buildable-only mode the message is a fixed key. Otherwise it is localized with
			// the current settlement's name.
			if (availableConstructionsPanel.ViewOnlyBuildable)
			{
				noAvailableConstruction.Text = "%SettlementNoBuildableConstruction";
				return;
			}
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			noAvailableConstruction.Text = Utils.TextUtils.Localize("%SettlementNoAvailableConstruction", presentationData.EntityName.ToString());
		}

		/// <summary>
		/// Forwards the mode to every section item.
		/// </summary>
		public void ChangeViewingMode(SettlementScreen_AvailableConstructionsPanel.ViewingMode newViewingMode, bool instant = false)
		{
			for (int i = 0; i < constructibleSectionItems.Length; i++)
			{
				constructibleSectionItems[i].ChangeViewingMode(newViewingMode, instant);
			}
		}

		public void ResetScrollview()
		{
			constructibleSectionsScrollView.ResetVertically();
		}

        #region Unity

#pragma warning disable 649

		[SerializeField] private SettlementScreen_ConstructibleSectionItem constructibleSectionSample;
		[SerializeField] private UIScrollView constructibleSectionsScrollView;
		[SerializeField] private UITable1D constructibleSectionItemsTable;
		[SerializeField] private UILabel noAvailableConstruction;

#pragma warning restore 649

		private ISettlementScreen settlementScreen;
		private SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel;
		/// <summary>
		/// Holds the five bound items in display order after sorting. It is null after PreUnload.
		/// </summary>
		private SettlementScreen_ConstructibleSectionItem[] constructibleSectionItems;

		/// <summary>
		/// The available height depends on this object's position, so a move recomputes it.
		/// </summary>
		protected override void OnTransformGlobalPositionChanged()
		{
			RefreshDroplistMaximumHeight();
		}

		#endregion Unity

		#region Items

		/// <summary>
		/// Reserves and initializes ConstructibleSectionItem ui objects.
		/// </summary>
		private void ReserveConstructibleSectionItems()
		{
			// Disable the table to boost performance
			constructibleSectionItemsTable.enabled = false;

			// Reserve and initialize sectionItems
			int count = 5;
			// Creates five children from the sample under the table. GetComponentsInChildren can
			// also return more items than that, and those extras are hidden below.
			constructibleSectionItemsTable.UITransform.ReserveChildren(count, constructibleSectionSample.transform, "Item");
			constructibleSectionItems = new SettlementScreen_ConstructibleSectionItem[count];
			int itemIndex = 0;
			SettlementScreen_ConstructibleSectionItem[] childSectionItems = constructibleSectionItemsTable.GetComponentsInChildren<SettlementScreen_ConstructibleSectionItem>();
			// Section values 1 to 5 fill item slots 0 to 4, which matches the count of 5.
			for (int constructibleSectionIndex = 1; constructibleSectionIndex < 6; constructibleSectionIndex++)
			{
				ConstructibleSection constructibleSection = (ConstructibleSection)constructibleSectionIndex;
				SettlementScreen_ConstructibleSectionItem sectionItem = childSectionItems[itemIndex];
				sectionItem.PostLoad(availableConstructionsPanel, settlementScreen);
				sectionItem.Bind(constructibleSection);
				sectionItem.UITransform.VisibleSelf = true;
				constructibleSectionItems[itemIndex] = sectionItem;
				itemIndex++;
			}

			// Hide the other reserved items
			int reservedItemCount = childSectionItems.Length;
			while (itemIndex < reservedItemCount)
			{
				childSectionItems[itemIndex].UITransform.VisibleSelf = false;
				itemIndex++;
			}

			// Reorder items
			Array.Sort(constructibleSectionItems, constructibleSectionItemComparer);
			int sectionItemCount = constructibleSectionItems.Length;
			for (int i = 0; i < sectionItemCount; i++)
			{
				constructibleSectionItems[i].UITransform.transform.SetSiblingIndex(i);
			}

			// Enable back the table
			constructibleSectionItemsTable.enabled = true;
		}

		/// <summary>
		/// Unbinds and unloads all reserved ConstructibleSectionItem ui objects.
		/// </summary>
		private void ReleaseConstructibleSectionItems()
		{
			// Null slots are skipped, and the array is dropped afterwards, so the items must be
			// reserved again before further use.
			int sectionItemCount = constructibleSectionItems.Length;
			for (int i = 0; i < sectionItemCount; i++)
			{
				SettlementScreen_ConstructibleSectionItem sectionItem = constructibleSectionItems[i];
				if (sectionItem != null)
				{
					sectionItem.Unbind();
					sectionItem.PreUnload();
				}
			}
			constructibleSectionItems = null;
		}

		/// <summary>
		/// Refresh all constructible sections.
		/// </summary>
		private void RefreshConstructibleSections(ListOfStruct<AvailableConstructionInfo>[] filteredAvailableConstructionInfos)
		{
			// Disable the table to boost performance
			constructibleSectionItemsTable.enabled = false;

			// A null array refreshes nothing.
			int sectionCount = filteredAvailableConstructionInfos?.Length ?? 0;
			for (int i = 0; i < sectionCount; i++)
			{
				// Sections with no bound item get -1 from IndexOfItem and are ignored.
				ConstructibleSection constructibleSection = (ConstructibleSection)i;
				int sectionItemIndex = IndexOfItem(constructibleSection);
				if (sectionItemIndex >= 0)
				{
					SettlementScreen_ConstructibleSectionItem sectionItem = constructibleSectionItems[sectionItemIndex];
					int length = filteredAvailableConstructionInfos[i].Length;
					// An empty list hides its section, and only visible sections are refreshed.
					sectionItem.UITransform.VisibleSelf = length > 0;
					if (sectionItem.UITransform.VisibleSelf)
					{
						sectionItem.Refresh(filteredAvailableConstructionInfos[i]);
					}
				}
			}

			// Enable back the table
			constructibleSectionItemsTable.enabled = true;
		}

		#endregion Items

		#region Others

		/// <summary>
		/// Computes the maximum height for the scrollview according to the SettlementScreen's GlobalRect and the available construction scrollview's GlobalRect.
		/// </summary>
		private void RefreshDroplistMaximumHeight()
		{
			// The height left for the scroll view is the screen's maximum minus the scroll view's
			// offset from the right panels' top. For example, a maximum of 900 with offsets of 300
			// and 100 gives 900 − (300 − 100) = 700.
			float maxHeight = settlementScreen.MaximumHeight - (constructibleSectionsScrollView.UITransform.GlobalRect.y - settlementScreen.RightPanelsParent.GlobalRect.y);
			constructibleSectionsScrollView.MaxHeight = maxHeight;
		}

		/// <summary>
		/// Returns the index in constructibleSectionItems of the item bound to the ConstructibleSection given
		/// </summary>
		private int IndexOfItem(ConstructibleSection constructibleSection, int startingIndex = 0)
		{
			// Linear search that skips destroyed or null items and returns -1 when no item
			// matches.
			int sectionItemCount = constructibleSectionItems.Length;
			for (int i = startingIndex; i < sectionItemCount; i++)
			{
				SettlementScreen_ConstructibleSectionItem sectionItem = constructibleSectionItems[i];
				if (!(sectionItem == null) && sectionItem.ConstructibleSection == constructibleSection)
				{
					return i;
				}
			}
			return -1;
		}

		#endregion Others

		#region Comparers

		private class ConstructibleSectionItemComparer : IComparer<SettlementScreen_ConstructibleSectionItem>
		{
			/// <summary>
			/// Orders items by their mapper's SortPriority, ascending. When either mapper is
			/// missing or the priorities are equal, it falls back to the numeric section value.
			/// </summary>
			public int Compare(SettlementScreen_ConstructibleSectionItem lhs, SettlementScreen_ConstructibleSectionItem rhs)
			{
				ConstructibleSectionUIMapper lhsMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<ConstructibleSectionUIMapper>(lhs.ConstructibleSection);
				ConstructibleSectionUIMapper rhsMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<ConstructibleSectionUIMapper>(rhs.ConstructibleSection);
				if (lhsMapper != null && rhsMapper != null && lhsMapper.SortPriority != rhsMapper.SortPriority)
				{
					return lhsMapper.SortPriority.CompareTo(rhsMapper.SortPriority);
				}
				int lhsSection = (int)lhs.ConstructibleSection;
				return lhsSection.CompareTo((int)rhs.ConstructibleSection);
			}
		}

		/// <summary>
		/// Created once per instance and reused for every sort.
		/// </summary>
		private ConstructibleSectionItemComparer constructibleSectionItemComparer = new ConstructibleSectionItemComparer();

		#endregion Comparers
	}
}
