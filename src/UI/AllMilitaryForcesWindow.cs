/*
 * Shows the current empire's land armies, maritime armies and squadrons as three tabbed lists, fed
 * by a snapshot of presentation data. PostLoad clones the land list for any list left unassigned,
 * post-loads all three lists, then builds the tab and sort items. Starting the presentation
 * subscribes god-mode toggles and snapshot changes to Dirtyfy and selects the Land tab and the
 * order-of-creation sort. Each Refresh updates the tab counts, moves to the first non-empty tab or
 * hides the window when every tab is empty, then refills the visible list. The snapshot is started
 * before showing, must have refreshed once before the window counts as ready, and is stopped on
 * hide.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AllMilitaryForcesWindow : GameWindow, IAllMilitaryForcesWindow
	{
		/// <summary>
		/// Values double as tab indices; Count is the number of tabs and is also the "no mode yet"
		/// value of currentListingMode.
		/// </summary>
		[CanGenerateUIMapperAttribute(Prefix = "AllMilitaryForcesListingMode")]
		public enum ListingMode
		{
			Land,
			Maritime,
			Air,
			[ExcludeFromUIMapperGeneration]
			Count
		}

		/// <summary>
		/// None sits at index 0, so sort item i stands for the Sort value i + 1, which is why
		/// SetSort subtracts one.
		/// </summary>
		[CanGenerateUIMapperAttribute(Prefix = "AllMilitaryForcesSort")]
		public enum Sort
		{
			[ExcludeFromUIMapperGeneration]
			None,
			OrderOfCreation,
			Upkeep,
			HealthRatio,
			CombatStrength,
			MovementRatio,
			NumberOfUnits,
			[ExcludeFromUIMapperGeneration]
			Count
		}

		[SerializeField]
		private AllMilitaryForcesWindow_MilitaryForcesList landArmiesList;

		/// <summary>
		/// When left unassigned in the inspector, PostLoad fills this and squadronsList with clones
		/// of landArmiesList.
		/// </summary>
		[SerializeField]
		private AllMilitaryForcesWindow_MilitaryForcesList maritimeArmiesList;

		[SerializeField]
		private AllMilitaryForcesWindow_MilitaryForcesList squadronsList;

		[SerializeField]
		private UIButton closeButton;

		[HeaderAttribute("Tabs")]
		[SerializeField]
		private UITransform tabsGroup;

		[SerializeField]
		private AllMilitaryForcesWindow_TabItem tabSample;

		/// <summary>
		/// Indexed by (int)ListingMode; filled in ReserveTabItems and set to null by
		/// ReleaseTabItems.
		/// </summary>
		private AllMilitaryForcesWindow_TabItem[] allTabsPerListingMode;

		[HeaderAttribute("Sort")]
		[SerializeField]
		private UITransform sortItemTable;

		[SerializeField]
		private AllMilitaryForcesWindow_SortItem sortItemSample;

		/// <summary>
		/// Index is the Sort value minus one, so OrderOfCreation is slot 0.
		/// </summary>
		private AllMilitaryForcesWindow_SortItem[] allSortItemsPerSort;

		[SerializeField]
		private UIToggle descendingToggle;

		[SerializeField]
		private UITooltip descendingTooltip;

		/// <summary>
		/// Starting at Count makes the first SetMode(Land) differ from the current mode, so the tab
		/// states are set on that first call.
		/// </summary>
		private ListingMode currentListingMode = ListingMode.Count;

		private Sort currentSort;

		ListingMode IAllMilitaryForcesWindow.CurrentListingMode
		{
			get
			{
				return currentListingMode;
			}
		}

		Sort IAllMilitaryForcesWindow.CurrentSort
		{
			get
			{
				return currentSort;
			}
		}

		bool IAllMilitaryForcesWindow.DescendingToggleState
		{
			get
			{
				return descendingToggle.State;
			}
		}

		/// <summary>
		/// Subscriptions come after the base start; the initial sort passes true, so the descending
		/// toggle starts switched on.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			GodMode.Toggled += GodMode_Toggled;
			Snapshots.AllMilitaryForcesWindowSnapshot.PresentationDataChanged += Dirtyfy;
			SetMode(ListingMode.Land, true);
			SetSort(Sort.OrderOfCreation, true);
		}

		/// <summary>
		/// Clears the lists and drops the subscriptions made in OnPresentationStarted before the
		/// base shutdown.
		/// </summary>
		public override void OnPresentationShuttingDown()
		{
			landArmiesList.Clear();
			maritimeArmiesList.Clear();
			squadronsList.Clear();
			GodMode.Toggled -= GodMode_Toggled;
			Snapshots.AllMilitaryForcesWindowSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			if (inputEvent.IsExitEvent())
			{
				WindowsUtils.HideWindow(this, false);
				return true;
			}
			return false;
		}

		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// Any cursor other than the default one closes the window while it is shown.
			if (base.Shown && !(cursor is DefaultCursor))
			{
				WindowsUtils.HideWindow(this, false);
			}
		}

		protected override void Load()
		{
			// The toggle and button are loaded before base.Load so their events can be subscribed
			// right after.
			descendingToggle.LoadIfNecessary();
			closeButton.LoadIfNecessary();
			base.Load();
			descendingToggle.Switch += DescendingToggle_Switch;
			closeButton.LeftClick += CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= CloseButton_LeftClick;
			descendingToggle.Switch -= DescendingToggle_Switch;
			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// Counted before cloning: with four children (0-3), the first clone is appended at 4
			// and moved to 3, then the second is appended and moved to 3, giving squadrons,
			// maritime, then the old last child.
			int countOfChildren = base.UITransform.Children.Count;
			if (maritimeArmiesList == null)
			{
				maritimeArmiesList = base.UITransform.InstantiateChild(landArmiesList.transform, "_MaritimeArmiesList").GetComponent<AllMilitaryForcesWindow_MilitaryForcesList>();
				maritimeArmiesList.transform.SetSiblingIndex(countOfChildren - 1);
			}
			if (squadronsList == null)
			{
				squadronsList = base.UITransform.InstantiateChild(landArmiesList.transform, "_SquadronsList").GetComponent<AllMilitaryForcesWindow_MilitaryForcesList>();
				squadronsList.transform.SetSiblingIndex(countOfChildren - 1);
			}
			// Lists are post-loaded before the tab and sort items are reserved.
			yield return landArmiesList.DoPostLoad(this);
			yield return maritimeArmiesList.DoPostLoad(this);
			yield return squadronsList.DoPostLoad(this);
			ReserveTabItems();
			ReserveSortItems();
		}

		protected override void PreUnload()
		{
			// Reverse of PostLoad: items are released before the lists and the base.
			ReleaseTabItems();
			ReleaseSortItems();
			landArmiesList.PreUnload();
			maritimeArmiesList.PreUnload();
			squadronsList.PreUnload();
			base.PreUnload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();
			// Started here so IsReadyForShowing can wait for its first refresh.
			Snapshots.AllMilitaryForcesWindowSnapshot.Start();
		}

		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && Snapshots.AllMilitaryForcesWindowSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// All three lists are hidden, whichever one is current, and the snapshot stops
			// updating.
			landArmiesList.Hide(instant);
			maritimeArmiesList.Hide(instant);
			squadronsList.Hide(instant);
			Snapshots.AllMilitaryForcesWindowSnapshot.Stop();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Tab counts and lists depend on the snapshot subscriptions made at presentation
			// start, so nothing runs before then.
			if (!PresentationStarted)
			{
				return;
			}
			RefreshTabs();
			// Only refills the list when the current tab still has entries; otherwise SetMode
			// already refreshed the new tab, or the window was hidden.
			if (RefreshWhichTabIsTheCurrentTabOrCloseWindow())
			{
				RefreshCurrentList();
			}
		}

		[Cyrotor.Mercury.Presentation.PresentationShortcut(Cyrotor.Mercury.Presentation.PresentationGameShortcut.ShortcutAllArmyScreen, "Presentation.Game.{0}")]
		private static void ShortcutAllArmyScreen()
		{
			AllMilitaryForcesWindow window = WindowsUtils.GetWindow<AllMilitaryForcesWindow>();
			bool show = !window.Shown;
			if (show)
			{
				UIFailureFlags failureFlags = UIFailureFlags.None;
				Utils.GameUtils.FillAllMilitaryForcesFailureFlags(ref Utils.GameUtils.GetCurrentEmpireInfo(), ref failureFlags);
				show &= failureFlags == UIFailureFlags.None;
			}
			WindowsUtils.UpdateWindowVisibility(window, show, false);
		}

		private void ReserveTabItems()
		{
			int count = (int)ListingMode.Count;
			// Reserves one child per mode, cloned from tabSample; the first mode-count children
			// are bound in order, flagged as first or last, and any further children are hidden.
			tabsGroup.ReserveChildren(count, tabSample.transform, "Item");
			allTabsPerListingMode = new AllMilitaryForcesWindow_TabItem[count];
			int i = 0;
			AllMilitaryForcesWindow_TabItem[] tabItems = tabsGroup.GetComponentsInChildren<AllMilitaryForcesWindow_TabItem>();
			AllMilitaryForcesWindow_TabItem tabItem;
			for (int j = 0; j < count; j++)
			{
				ListingMode mode = (ListingMode)j;
				tabItem = tabItems[i++];
				tabItem.Bind(mode, j == 0, j == count - 1);
				tabItem.Switch += ListTab_Switch;
				tabItem.UITransform.VisibleSelf = true;
				allTabsPerListingMode[j] = tabItem;
			}
			for (int childCount = tabItems.Length; i < childCount; i++)
			{
				tabItem = tabItems[i];
				tabItem.UITransform.VisibleSelf = false;
			}
		}

		private void ReserveSortItems()
		{
			// Six matches the Sort values from OrderOfCreation to NumberOfUnits, which fill slots
			// 0 to 5 as i runs from 1 to 6.
			int count = 6;
			sortItemTable.ReserveChildren(count, sortItemSample.transform, "Item");
			allSortItemsPerSort = new AllMilitaryForcesWindow_SortItem[count];
			int index = 0;
			AllMilitaryForcesWindow_SortItem[] sortItems = sortItemTable.GetComponentsInChildren<AllMilitaryForcesWindow_SortItem>();
			for (int i = 1; i < (int)Sort.Count; i++)
			{
				Sort sort = (Sort)i;
				if (sort == Sort.None || sort == Sort.Count)
				{
					continue;
				}
				AllMilitaryForcesWindow_SortItem sortItem = sortItems[index];
				sortItem.Bind(sort);
				sortItem.Switch += SortItem_Switch;
				sortItem.UITransform.VisibleSelf = true;
				allSortItemsPerSort[index] = sortItem;
				index++;
			}
			// Children beyond the six bound ones are hidden.
			int length = ((sortItems != null) ? sortItems.Length : 0);
			for (; index < length; index++)
			{
				AllMilitaryForcesWindow_SortItem unusedSortItem = sortItems[index];
				unusedSortItem.UITransform.VisibleSelf = false;
			}
			// Keeps the descending toggle after every sort item in the table.
			descendingToggle.transform.SetAsLastSibling();
		}

		private void ReleaseTabItems()
		{
			// Null-tolerant and nulls the array afterwards, so a second call does nothing.
			int count = allTabsPerListingMode?.Length ?? 0;
			int index = 0;
			while (index < count)
			{
				AllMilitaryForcesWindow_TabItem tabItem = allTabsPerListingMode[index];
				if (tabItem != null)
				{
					tabItem.Switch -= ListTab_Switch;
					tabItem.Unbind();
				}
				index++;
			}
			allTabsPerListingMode = null;
		}

		private void ReleaseSortItems()
		{
			// Same pattern as ReleaseTabItems, for sort items.
			int count = allSortItemsPerSort?.Length ?? 0;
			int index = 0;
			while (index < count)
			{
				AllMilitaryForcesWindow_SortItem sortItem = allSortItemsPerSort[index];
				if (sortItem != null)
				{
					sortItem.Switch -= SortItem_Switch;
					sortItem.Unbind();
				}
				index++;
			}
			allSortItemsPerSort = null;
		}

		private void RefreshTabs()
		{
			AllMilitaryForcesWindowSnapshot.Data presentationData = Snapshots.AllMilitaryForcesWindowSnapshot.PresentationData;
			int tabCount = allTabsPerListingMode?.Length ?? 0;
			for (int i = 0; i < tabCount; i++)
			{
				ListingMode mode = (ListingMode)i;
				AllMilitaryForcesWindow_TabItem tabItem = allTabsPerListingMode[i];
				// Uses the Unity object truth test, so destroyed tabs are skipped as well as null
				// ones.
				if (!tabItem)
				{
					continue;
				}
				int count = 0;
				switch (mode)
				{
				case ListingMode.Air:
					count = presentationData.NumberOfSquadrons;
					break;
				case ListingMode.Land:
					count = presentationData.NumberOfLandArmies;
					break;
				case ListingMode.Maritime:
					count = presentationData.NumberOfMaritimeArmies;
					break;
				default:
					Diagnostics.LogError(string.Format("No Count implemented for Mode '{0}'", mode));
					break;
				}
				tabItem.RefreshCount(count);
				// A tab with zero entries shows its count but cannot be clicked.
				tabItem.UITransform.InteractiveSelf = count > 0;
			}
		}

		private bool TryGetFirstListingAvailable(bool anyLandArmy, bool anyMaritimeArmy, bool anySquadron, out ListingMode listingMode)
		{
			// Priority is Land, then Maritime, then Air; Count is returned with false when all
			// three are empty.
			listingMode = ListingMode.Count;
			if (anyLandArmy)
			{
				listingMode = ListingMode.Land;
				return true;
			}
			if (anyMaritimeArmy)
			{
				listingMode = ListingMode.Maritime;
				return true;
			}
			if (anySquadron)
			{
				listingMode = ListingMode.Air;
				return true;
			}
			return false;
		}

		private bool UpdateCurrentTabOrCloseWindow(bool anyArmyCurrentTab, bool anyLandArmy, bool anyMaritimeArmy, bool anySquadron)
		{
			// Returns true only when the current tab still has entries. Returning false after
			// SetMode avoids a second list refresh, since SetMode already refreshes when shown.
			if (!anyArmyCurrentTab)
			{
				if (TryGetFirstListingAvailable(anyLandArmy, anyMaritimeArmy, anySquadron, out var listingMode))
				{
					SetMode(listingMode);
					return false;
				}
				WindowsUtils.HideWindow(this, false);
				return false;
			}
			return true;
		}

		private bool RefreshWhichTabIsTheCurrentTabOrCloseWindow()
		{
			AllMilitaryForcesWindowSnapshot.Data presentationData = Snapshots.AllMilitaryForcesWindowSnapshot.PresentationData;
			bool anyLandArmy = presentationData.NumberOfLandArmies != 0;
			bool anyMaritimeArmy = presentationData.NumberOfMaritimeArmies != 0;
			bool anySquadron = presentationData.NumberOfSquadrons != 0;
			// Passes the flag of the current tab as the first argument; an unset mode (Count) logs
			// and returns false.
			switch (currentListingMode)
			{
			case ListingMode.Land:
				return UpdateCurrentTabOrCloseWindow(anyLandArmy, anyLandArmy, anyMaritimeArmy, anySquadron);
			case ListingMode.Maritime:
				return UpdateCurrentTabOrCloseWindow(anyMaritimeArmy, anyLandArmy, anyMaritimeArmy, anySquadron);
			case ListingMode.Air:
				return UpdateCurrentTabOrCloseWindow(anySquadron, anyLandArmy, anyMaritimeArmy, anySquadron);
			default:
				Diagnostics.LogError($"No RefreshWhichTabIsTheCurrentTab implemented for Mode '{currentListingMode}'");
				return false;
			}
		}

		/// <summary>
		/// Hands the snapshot's info and count for the current mode to its list, then shows that
		/// list.
		/// </summary>
		private void RefreshCurrentList(bool instant = false)
		{
			AllMilitaryForcesWindowSnapshot.Data presentationData = Snapshots.AllMilitaryForcesWindowSnapshot.PresentationData;
			switch (currentListingMode)
			{
			case ListingMode.Air:
				squadronsList.Refresh(presentationData.SquadronsInfo, presentationData.NumberOfSquadrons);
				squadronsList.Show(instant);
				break;
			case ListingMode.Land:
				landArmiesList.Refresh(presentationData.LandArmiesInfo, presentationData.NumberOfLandArmies);
				landArmiesList.Show(instant);
				break;
			case ListingMode.Maritime:
				maritimeArmiesList.Refresh(presentationData.MaritimeArmiesInfo, presentationData.NumberOfMaritimeArmies);
				maritimeArmiesList.Show(instant);
				break;
			default:
				Diagnostics.LogError(string.Format("No List implemented for Mode '{0}'", currentListingMode));
				break;
			}
		}

		private void SetMode(ListingMode listingMode, bool instant = false)
		{
			// Tab states change only on a real mode change: SetMode(Maritime) gives modeIndex 1,
			// so tab 1 turns on and tabs 0 and 2 turn off.
			if (listingMode != currentListingMode)
			{
				int modeIndex = (int)listingMode;
				int count = allTabsPerListingMode?.Length ?? 0;
				for (int i = 0; i < count; i++)
				{
					allTabsPerListingMode[i]?.SetState(modeIndex == i);
				}
			}
			currentListingMode = listingMode;
			// All lists are hidden at once and only the current one is refilled; while hidden,
			// only the mode is recorded.
			if (base.Shown)
			{
				squadronsList.Hide(true);
				landArmiesList.Hide(true);
				maritimeArmiesList.Hide(true);
				RefreshCurrentList(instant);
			}
		}

		private void SetSort(Sort sort, bool descending)
		{
			// Example: Upkeep is 2, so sortIndex is 1 and only the second sort item is switched
			// on.
			int sortIndex = (int)sort - 1;
			int count = allSortItemsPerSort?.Length ?? 0;
			for (int i = 0; i < count; i++)
			{
				allSortItemsPerSort[i]?.SetState(sortIndex == i);
			}
			currentSort = sort;
			descendingToggle.State = descending;
			// The tooltip text follows the toggle state just assigned.
			descendingTooltip.Message = (descendingToggle.State ? "%AllMilitaryForcesWindowDescendingButtonDescription" : "%AllMilitaryForcesWindowAscendingButtonDescription");
			// Only the list of the current mode is re-sorted.
			SortCurrentList();
		}

		/// <summary>
		/// Each list sorts its own items; the sort and direction to use are exposed through
		/// IAllMilitaryForcesWindow.
		/// </summary>
		private void SortCurrentList()
		{
			switch (currentListingMode)
			{
			case ListingMode.Air:
				squadronsList.SortMilitaryForceItems();
				break;
			case ListingMode.Land:
				landArmiesList.SortMilitaryForceItems();
				break;
			case ListingMode.Maritime:
				maritimeArmiesList.SortMilitaryForceItems();
				break;
			default:
				Diagnostics.LogError(string.Format("No List implemented for Mode '{0}'", currentListingMode));
				break;
			}
		}

		private void ListTab_Switch(ListingMode mode)
		{
			SetMode(mode);
		}

		private void SortItem_Switch(Sort sort)
		{
			SetSort(sort, descendingToggle.State);
		}

		private void DescendingToggle_Switch(IUIToggle toggle, bool state)
		{
			// Flipping the direction keeps the current sort.
			SetSort(currentSort, state);
		}

		private void GodMode_Toggled(bool toggled)
		{
			// A god-mode change marks the window dirty, like a snapshot data change.
			Dirtyfy();
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			WindowsUtils.HideWindow(this, false);
		}
	}
}
