/*
 * A panel listing the improvements built in the cursor settlement, filtered by the category picked
 * in a droplist. PostLoad sets up the droplist and reserves pooled items. Selection changes only
 * call Dirtyfy, and the next Refresh does the work: it recounts improvements per category, reuses
 * or binds items, sorts them when needed, updates the counts on the filter entries and limits the
 * scroll view's height. The panel asks to be shown only for a city of the local empire that has at
 * least one built improvement, and only while the screen's completed constructibles toggle is on.
 * Items come from itemsPool and go back to it when they leave the list or when the panel finishes
 * hiding.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;
using static Cyrotor.Mercury.UI.Helpers.TooltipUtils;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class SettlementScreen_CompletedConstructiblesPanel : UIPanel, ISettlementScreenPanel
	{
		[UnityEngine.SerializeField]
		private UILabel title;

		[UnityEngine.SerializeField]
		private UIAbstractImage titlePicto;

		[UnityEngine.SerializeField]
		private UIScrollView itemsScrollview;

		[UnityEngine.SerializeField]
		private UITransform itemsGroup;

		[UnityEngine.SerializeField]
		private SettlementScreen_CompletedConstructibleItem itemSample;

		[UnityEngine.SerializeField]
		private UIDropList constructibleFiltersDroplist;

		private ISettlementScreen settlementScreen;

		private Pool<SettlementScreen_CompletedConstructibleItem> itemsPool;

		private List<SettlementScreen_CompletedConstructibleItem> currentItems = new List<SettlementScreen_CompletedConstructibleItem>();

		private ConstructibleCategoryFilterItem currentConstructibleCategoryFilterItem;

		private ConstructibleCategoryFilterItem[] constructibleCategoryFilterItems;

		private int[] constructibleCountPerConstructibleCategory;

		bool ISettlementScreenPanel.Shown
		{
			get
			{
				return base.Shown;
			}
		}

		void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen)
		{
			this.settlementScreen = settlementScreen;
			LoadFilterDroplist();
			// Twelve items are created up front in the pool.
			itemsPool.ReserveItems(12);
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(ConstructibleSection.CompletedConstructibles);
			titlePicto.Texture = enumUIMapper?.GetImage(ImageSize.Picto) ?? UITexture.White;
		}

		void ISettlementScreenPanel.PreUnload()
		{
			settlementScreen = null;
			UnloadFilterDroplist();
			titlePicto.Texture = UITexture.White;
		}

		void ISettlementScreenPanel.OnPresentationStarted()
		{
		}

		void ISettlementScreenPanel.OnPresentationShuttingDown()
		{
		}

		bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			bool isCity = settlementData.SettlementStatus == SettlementStatuses.City;
			bool isLocalEmpire = settlementData.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// A null list of built improvements counts as zero.
			bool hasBuiltImprovements = (settlementData.AllBuiltImprovements?.Count ?? 0) > 0;
			return isCity && isLocalEmpire && hasBuiltImprovements && settlementScreen.CompletedConstructiblesToggleState;
		}

		void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData)
		{
			// Selects droplist index 0 each time a settlement is bound. Refresh casts that index
			// to the ConstructibleCategory of value 0.
			constructibleFiltersDroplist.SelectIndex(0, false, true);
		}

		void ISettlementScreenPanel.Unbind()
		{
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			Dirtyfy();
		}

		protected override void Load()
		{
			itemSample.LoadIfNecessary();
			base.Load();
			// One counter per enum name, indexed by the category's integer value.
			constructibleCountPerConstructibleCategory = new int[Enum.GetNames(typeof(ConstructibleCategory)).Length];
			itemsPool.Load(itemsGroup, itemSample, LoadItem, UnloadItem);
		}

		protected override void Unload()
		{
			constructibleCountPerConstructibleCategory = null;
			itemsPool.Unload();
			base.Unload();
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// When hiding ends, every item goes back to the pool, and the next Refresh rebuilds
			// the list.
			ReleaseItems(0);
		}

		protected override void OnTransformGlobalPositionChanged()
		{
			RefreshDroplistMaximumHeight();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// The droplist was bound with Enum.GetValues, so its selected index is cast back to a
			// category.
			ConstructibleCategory constructibleCategory = (ConstructibleCategory)constructibleFiltersDroplist.SelectedIndex;
			RefreshItems(constructibleCategory);
			RefreshConstructibleCategoryFilterItems(constructibleCategory);
			RefreshDroplistMaximumHeight();
		}

		private void LoadFilterDroplist()
		{
			constructibleFiltersDroplist.Configure(BindConstructibleFiltersDropListItem, UnbindDropListItem);
			constructibleFiltersDroplist.SelectionChange += ConstructibleFiltersDroplist_SelectionChange;
			constructibleFiltersDroplist.Bind(Enum.GetValues(typeof(ConstructibleCategory)));
			// The filter entries in the droplist table and the collapsed current entry are cached
			// here so that RefreshConstructibleCategoryFilterItems can update their counts.
			constructibleCategoryFilterItems = constructibleFiltersDroplist.ItemsTable.GetComponentsInChildren<ConstructibleCategoryFilterItem>();
			currentConstructibleCategoryFilterItem = constructibleFiltersDroplist.CurrentItem.GetComponent<ConstructibleCategoryFilterItem>();
		}

		private void UnloadFilterDroplist()
		{
			constructibleFiltersDroplist.SelectionChange -= ConstructibleFiltersDroplist_SelectionChange;
			constructibleFiltersDroplist.Unbind();
			constructibleCategoryFilterItems = null;
			currentConstructibleCategoryFilterItem.Unbind();
			currentConstructibleCategoryFilterItem = null;
		}

		private void RefreshItems(ConstructibleCategory currentFilter)
		{
			// All counters are reset on each refresh before recounting.
			int categoryCount = constructibleCountPerConstructibleCategory?.Length ?? 0;
			for (int i = 0; i < categoryCount; i++)
			{
				constructibleCountPerConstructibleCategory[i] = 0;
			}
			bool hasNewItems = false;
			int itemCount = 0;
			SimulationEntityGUID settlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			int improvementCount = Snapshots.SettlementCursorSnapshot.PresentationData.AllBuiltImprovements?.Count ?? 0;
			for (int j = 0; j < improvementCount; j++)
			{
				StaticString improvementName = Snapshots.SettlementCursorSnapshot.PresentationData.AllBuiltImprovements[j];
				SettlementImprovementDefinition constructibleDefinition = GameUtils.GetConstructibleDefinition<SettlementImprovementDefinition>(improvementName);
				// Improvement names with no SettlementImprovementDefinition are skipped, so they
				// are neither counted nor listed.
				if (constructibleDefinition == null)
				{
					continue;
				}
				// Slot 0 counts every improvement with a defined category, and each improvement is
				// also counted in its own category's slot. For example, two improvements of the
				// category with value 2 add 2 to slot 2 and 2 to slot 0.
				if (constructibleDefinition.Category != ConstructibleCategory.Undefined)
				{
					constructibleCountPerConstructibleCategory[0]++;
				}
				constructibleCountPerConstructibleCategory[(int)constructibleDefinition.Category]++;
				// The Undefined filter lists every improvement, and any other filter lists only
				// its own category.
				if (currentFilter == ConstructibleCategory.Undefined || currentFilter == constructibleDefinition.Category)
				{
					SettlementScreen_CompletedConstructibleItem item = null;
					// Entries below itemCount are already placed for this pass. An existing item
					// found further on is taken out by nulling its old slot and is inserted at
					// itemCount. Anything left past itemCount is stale.
					int existingIndex = IndexOfItem(improvementName, itemCount);
					if (existingIndex >= 0)
					{
						item = currentItems[existingIndex];
						currentItems[existingIndex] = null;
					}
					else
					{
						item = itemsPool.GetOrCreateItem();
						item.Bind(constructibleDefinition, settlementGUID);
						item.UITransform.VisibleSelf = true;
						hasNewItems = true;
					}
					currentItems.Insert(itemCount++, item);
				}
			}
			// Releases stale items past the last placed index. Null slots left by reused items are
			// skipped, then removed.
			ReleaseItems(itemCount);
			title.Text = Utils.TextUtils.StartLocalize("%SettlementScreenCompletedConstructiblesPanelTitle").AddParam(itemCount.ToString(), itemCount).Translate();
			// Sorting and sibling reordering run only when at least one item was newly bound. When
			// every item was reused, the sibling order stays as it was.
			if (!hasNewItems)
			{
				return;
			}
			// Sort uses the item's comparison: family, then level, then definition name.
			currentItems.Sort();
			for (int k = 0; k < itemCount; k++)
			{
				// Sibling indices follow the sorted list, so the on-screen order matches it.
				currentItems[k].transform.SetSiblingIndex(k);
			}
		}

		private void RefreshConstructibleCategoryFilterItems(ConstructibleCategory currentConstructibleCategoryFilter)
		{
			// The collapsed droplist entry shows the count for the selected filter, and each
			// listed entry shows the count for its own index.
			currentConstructibleCategoryFilterItem.Refresh(constructibleCountPerConstructibleCategory[(int)currentConstructibleCategoryFilter]);
			int count = constructibleCategoryFilterItems?.Length ?? 0;
			for (int i = 0; i < count; i++)
			{
				constructibleCategoryFilterItems[i].Refresh(constructibleCountPerConstructibleCategory[i]);
			}
		}

		private void RefreshDroplistMaximumHeight()
		{
			// Available height is the screen's maximum height minus how far the scroll view sits
			// below the right panels parent. For example, a maximum of 800 with the scroll view at
			// y 300 and the parent at y 100 gives 600.
			float availableHeight = settlementScreen.MaximumHeight - (itemsScrollview.UITransform.GlobalRect.y - settlementScreen.RightPanelsParent.GlobalRect.y);
			itemsScrollview.MaxHeight = availableHeight;
		}

		private void LoadItem(SettlementScreen_CompletedConstructibleItem item)
		{
			item.LoadIfNecessary();
			// Pooled items start hidden and are shown when bound in RefreshItems.
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadItem(SettlementScreen_CompletedConstructibleItem item)
		{
		}

		private void BindConstructibleFiltersDropListItem(UITransform item, object entry)
		{
			ConstructibleCategoryFilterItem filterItem = item.GetComponent<ConstructibleCategoryFilterItem>();
			filterItem.LoadIfNecessary();
			ConstructibleCategory constructibleCategory = (ConstructibleCategory)entry;
			filterItem.Bind(constructibleCategory);
			// The count comes from the counters as last filled by RefreshItems, or zeros if no
			// refresh has run since Load.
			filterItem.Refresh(constructibleCountPerConstructibleCategory[(int)constructibleCategory]);
		}

		private void UnbindDropListItem(UITransform item)
		{
			item.GetComponent<ConstructibleCategoryFilterItem>().Unbind();
		}

		private int IndexOfItem(StaticString definitionName, int startingIndex)
		{
			int count = currentItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				SettlementScreen_CompletedConstructibleItem item = currentItems[i];
				// Null entries are slots vacated by items already moved to an earlier index in
				// this pass.
				if (!(item == null) && item.SettlementImprovementDefinitionName == definitionName)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseItems(int startingIndex)
		{
			int count = currentItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				SettlementScreen_CompletedConstructibleItem item = currentItems[i];
				if (!(item == null))
				{
					item.UITransform.VisibleSelf = false;
					item.Unbind();
					itemsPool.ReleaseItem(item);
				}
			}
			// Removes every entry from startingIndex on, including null slots.
			currentItems.RemoveRange(startingIndex, count - startingIndex);
		}

		private void ConstructibleFiltersDroplist_SelectionChange(IUIDropList droplist, int selectionIndex)
		{
			// Only marks the panel dirty, and the filtering happens in the next Refresh.
			Dirtyfy();
		}
	}
}
