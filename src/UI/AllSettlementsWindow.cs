/*
 * Shows the local empire's settlements in one of three modes: a plain listing, an empire-wide
 * construction view, or a choice of territories to merge into one settlement. Each static Show
 * overload sets the mode and that mode's cache, then shows the window. OnPreShow starts the window
 * snapshot with a matching argument, and IsReadyForShowing holds the window back until that
 * snapshot has refreshed. OnBeginShow sets the title and runs the setup for the mode, which picks
 * a list tab through SetMode. Refresh then re-reads presentation data each time the window is
 * dirtied and passes mode, tab and both caches to the settlement list. OnBeginHide undoes the
 * setup and resets the mode to Listing.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class AllSettlementsWindow : GameWindow
	{
		public AllSettlementsWindow.Mode CurrentMode
		{
			get
			{
				return this.currentMode;
			}
		}

		/// <summary>
		/// Listing has no target, so this hides first only when the window is in another mode. The
		/// empire-wide cache is reset so that no stale pool index is kept.
		/// </summary>
		public static void Show(bool instant = false)
		{
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			if (window.currentMode != AllSettlementsWindow.Mode.Listing)
			{
				WindowsUtils.HideWindow(window, true);
			}
			window.currentMode = AllSettlementsWindow.Mode.Listing;
			window.CurrentEmpireWideCache = AllSettlementsWindow.EmpireWideCache.Empty;
			WindowsUtils.ShowWindow(window, instant);
		}

		/// <summary>
		/// Opens the window to merge territories into that settlement. The window shows no unicity
		/// popup of its own, so showUnicityPopupIfNecessary changes nothing here.
		/// </summary>
		public static void Show(ulong settlementGuid, bool instant = false, bool showUnicityPopupIfNecessary = true)
		{
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			// An instant hide when the mode or the settlement differs forces OnBeginHide and
			// OnPreShow to run again, so the snapshot restarts for the new guid. Reopening for the
			// same settlement skips that hide.
			if (window.currentMode != AllSettlementsWindow.Mode.MergeTerritories || window.CurrentMergeTerritoriesCache.SettlementGuid != settlementGuid)
			{
				WindowsUtils.HideWindow(window, true);
			}
			window.currentMode = AllSettlementsWindow.Mode.MergeTerritories;
			// The new cache starts with both tab failure flags at zero. Refresh fills them in only
			// when the target is a City.
			window.CurrentMergeTerritoriesCache = new AllSettlementsWindow.MergeTerritoriesCache(settlementGuid);
			WindowsUtils.ShowWindow(window, instant);
		}

		/// <summary>
		/// There is no range check here, so empireWideConstructionInfoIndex must be a valid slot of
		/// the current EmpireWideConstructionInfo pool.
		/// </summary>
		public static void Show(int empireWideConstructionInfoIndex, bool instant = false)
		{
			ref EmpireWideConstructionInfo ewci = ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[empireWideConstructionInfoIndex];
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			if (window.currentMode != AllSettlementsWindow.Mode.EmpireWide || window.CurrentEmpireWideCache.PoolIndex != empireWideConstructionInfoIndex)
			{
				WindowsUtils.HideWindow(window, true);
			}
			window.currentMode = AllSettlementsWindow.Mode.EmpireWide;
			// The definition name and tile index are captured at open time. Refresh compares them
			// with the pool slot to detect that the slot now holds a different construction.
			window.CurrentEmpireWideCache = new AllSettlementsWindow.EmpireWideCache(ref ewci, empireWideConstructionInfoIndex);
			WindowsUtils.ShowWindow(window, instant);
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			GodMode.Toggled += this.GodMode_Toggled;
			AllSettlementsWindowSnapshot snapshot = Snapshots.AllSettlementsWindowSnapshot;
			// This Dirtyfy subscription lives for the whole presentation, and
			// OnPresentationShuttingDown removes the same delegate.
			snapshot.PresentationDataChanged = (Action)Delegate.Combine(snapshot.PresentationDataChanged, new Action(this.Dirtyfy));
			this.cultureAndWondersPanel.UITransform.VisibleSelf = ScenarioUtils.AreArtificialWondersEnabled;
			// Starts on the Cities tab, sorted by turns since foundation. SetMode returns early if
			// the list is already in that mode.
			this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Cities, true);
			this.settlementList.SetSort(AllSettlementsWindow_SettlementsList.Sort.TurnsSinceFoundation, true);
			yield break;
		}

		public override void OnPresentationShuttingDown()
		{
			// Mirrors OnPresentationStarted: the list is cleared, then the god-mode and snapshot
			// subscriptions are removed before the base shutdown.
			this.settlementList.Clear();
			GodMode.Toggled -= this.GodMode_Toggled;
			AllSettlementsWindowSnapshot snapshot = Snapshots.AllSettlementsWindowSnapshot;
			snapshot.PresentationDataChanged = (Action)Delegate.Remove(snapshot.PresentationDataChanged, new Action(this.Dirtyfy));
			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// Base handlers get the first chance at the event. Only an exit event left over closes
		/// this window and counts as consumed.
		/// </summary>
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

		/// <summary>
		/// While shown, any cursor other than DefaultCursor hides the window. OnBeginShow switches
		/// to the default cursor, so that change cannot close it.
		/// </summary>
		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			if (!base.Shown)
			{
				return;
			}
			if (cursor is DefaultCursor)
			{
				return;
			}
			WindowsUtils.HideWindow(this, false);
		}

		protected override void Load()
		{
			this.closeButton.LoadIfNecessary();
			base.Load();
			this.closeButton.LeftClick += this.CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Reserves the tab children cloned from tabSample and binds one per list mode in enum
		/// order. Tab index i therefore equals (int)mode, which SetMode and RefreshTabs rely on.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return this.settlementList.DoPostLoad();
			// The loop below binds modes 0 and 1 by casting the loop index to the list mode.
			int modesCount = 2;
			yield return this.tabsGroup.DoReserveChildren(modesCount, this.tabSample.transform, "Item");
			this.allTabsPerListMode = new AllSettlementsWindow_ListTab[modesCount];
			this.countsPerListMode = new int[modesCount];
			int reservedTabsIndex = 0;
			AllSettlementsWindow_ListTab[] reservedTabs = this.tabsGroup.GetComponentsInChildren<AllSettlementsWindow_ListTab>();
			for (int i = 0; i < modesCount; i++)
			{
				AllSettlementsWindow_SettlementsList.Mode mode = (AllSettlementsWindow_SettlementsList.Mode)i;
				AllSettlementsWindow_ListTab tab = reservedTabs[reservedTabsIndex++];
				// The two flags mark the first and the last tab of the strip.
				tab.Bind(mode, i == 0, i == modesCount - 1);
				tab.Switch += new Action<AllSettlementsWindow_SettlementsList.Mode>(this.ListTab_Switch);
				tab.UITransform.VisibleSelf = true;
				this.allTabsPerListMode[i] = tab;
			}
			// Any children beyond the bound ones that GetComponentsInChildren returns are hidden.
			for (int count = reservedTabs.Length; reservedTabsIndex < count; reservedTabsIndex++)
			{
				reservedTabs[reservedTabsIndex].UITransform.VisibleSelf = false;
			}
			yield break;
		}

		/// <summary>
		/// Detaches the Switch handler and unbinds each tab, then nulls the array. RefreshTabs and
		/// SetMode read a null array as zero tabs.
		/// </summary>
		protected override void PreUnload()
		{
			if (this.allTabsPerListMode != null)
			{
				int i = 0;
				int len = this.allTabsPerListMode.Length;
				while (i < len)
				{
					AllSettlementsWindow_ListTab tab = this.allTabsPerListMode[i];
					if (tab != null)
					{
						tab.Switch -= new Action<AllSettlementsWindow_SettlementsList.Mode>(this.ListTab_Switch);
						tab.Unbind();
					}
					i++;
				}
			}
			this.allTabsPerListMode = null;
			this.settlementList.PreUnload();
			base.PreUnload();
		}

		/// <summary>
		/// Chooses how the snapshot starts: by the construction's definition name in EmpireWide
		/// mode, by settlement guid in MergeTerritories mode, and with no argument otherwise.
		/// </summary>
		protected override void OnPreShow()
		{
			base.OnPreShow();
			AllSettlementsWindow.Mode mode = this.currentMode;
			if (mode == AllSettlementsWindow.Mode.EmpireWide)
			{
				Snapshots.AllSettlementsWindowSnapshot.Start(new StaticString(this.CurrentEmpireWideCache.DefinitionName));
				return;
			}
			if (mode != AllSettlementsWindow.Mode.MergeTerritories)
			{
				Snapshots.AllSettlementsWindowSnapshot.Start();
				return;
			}
			Snapshots.AllSettlementsWindowSnapshot.Start(new ulong?(this.CurrentMergeTerritoriesCache.SettlementGuid));
			// Paired with OnAllSettlementsHidden in OnBeginHide, which is called only while the
			// mode is still MergeTerritories.
			Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.OnAllSettlementsShown(new SimulationEntityGUID(this.CurrentMergeTerritoriesCache.SettlementGuid));
		}

		protected override bool IsReadyForShowing()
		{
			// Showing waits until the snapshot has refreshed at least once since Start, so setup
			// code reads counts for the current target.
			return base.IsReadyForShowing() && Snapshots.AllSettlementsWindowSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			UILabel uilabel = this.title;
			string text;
			// Reads the title from the mode's enum UI mapper. If there is no mapper or no title,
			// the label shows error text built from the mode name.
			if ((text = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.currentMode)?.Title) == null)
			{
				text = TextUtils.ErrorText(this.currentMode.ToString());
			}
			uilabel.Text = text;
			switch (this.currentMode)
			{
			default:
				return;
			case AllSettlementsWindow.Mode.Listing:
				this.SetupListingMode();
				return;
			case AllSettlementsWindow.Mode.EmpireWide:
				this.SetupEmpireWideMode();
				return;
			case AllSettlementsWindow.Mode.MergeTerritories:
				this.SetupMergeTerritoriesMode();
				return;
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			// Order matters here: the merge-mode check must run before currentMode is reset below.
			base.OnBeginHide(instant);
			this.empireWide.Unbind();
			GameSnapshot snapshot = Snapshots.GameSnapshot;
			// This Dirtyfy is added only in SetupEmpireWideMode. Delegate.Remove leaves the list
			// unchanged when that delegate is absent, so every hide can run this line.
			snapshot.PresentationDataChanged = (Action)Delegate.Remove(snapshot.PresentationDataChanged, new Action(this.Dirtyfy));
			if (this.currentMode == AllSettlementsWindow.Mode.MergeTerritories)
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.OnAllSettlementsHidden();
			}
			// The mode returns to Listing so that opening later without an explicit mode starts
			// from a clean listing state.
			this.currentMode = AllSettlementsWindow.Mode.Listing;
			this.CurrentEmpireWideCache = AllSettlementsWindow.EmpireWideCache.Empty;
			this.lastEmpireWideFrame = -1;
			this.settlementList.ResetItems();
			Snapshots.AllSettlementsWindowSnapshot.Stop();
			WindowsUtils.HideWindow<ArtificialWondersWindow>(instant);
		}

		/// <summary>
		/// Refresh is mode-specific first. Listing refreshes the culture panel, EmpireWide checks
		/// and redraws the construction, and MergeTerritories recomputes the tab failure flags.
		/// Then the tabs and the settlement list are refreshed in every mode.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			if (!base.PresentationStarted)
			{
				return;
			}
			AllSettlementsWindow.Mode mode = this.currentMode;
			if (mode != AllSettlementsWindow.Mode.Listing)
			{
				if (mode != AllSettlementsWindow.Mode.EmpireWide)
				{
					if (mode == AllSettlementsWindow.Mode.MergeTerritories)
					{
						// The flags are updated only when the target is a City. For other statuses
						// they keep their previous values, and SetupMergeTerritoriesMode hides the
						// tab strip for those statuses. Each capability failure is masked by
						// MergeTerritoriesModeDisablingFailureFlags; any bit that remains disables
						// the matching tab in RefreshTab_MergeTerritories.
						int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(this.CurrentMergeTerritoriesCache.SettlementGuid);
						ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
						if (settlementInfo.SettlementStatus == SettlementStatuses.City)
						{
							this.CurrentMergeTerritoriesCache.OutpostsTabFailureFlags = (settlementInfo.CanAttachAnyTerritoryFailures & GameUtils.Settlement.Merge.MergeTerritoriesModeDisablingFailureFlags);
							this.CurrentMergeTerritoriesCache.CitiesTabFailureFlags = (settlementInfo.CanAbsorbAnyCitiesFailures & GameUtils.Settlement.Merge.MergeTerritoriesModeDisablingFailureFlags);
						}
					}
				}
				else
				{
					ref EmpireWideConstructionInfo ewci = ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[this.CurrentEmpireWideCache.PoolIndex];
					// If the slot's definition or tile no longer matches the cache, the
					// construction the window was opened for is no longer at that index, so the
					// window closes instead of showing another construction.
					if (ewci.Definition.Name != this.CurrentEmpireWideCache.DefinitionName || ewci.TileIndex != this.CurrentEmpireWideCache.TileIndex)
					{
						WindowsUtils.HideWindow(this, false);
						return;
					}
					this.empireWide.Refresh(ref ewci);
					// Records the pool frame just displayed. OnBeginHide resets it to -1.
					this.lastEmpireWideFrame = Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Frame;
				}
			}
			else
			{
				this.cultureAndWondersPanel.Refresh();
			}
			this.RefreshTabs();
			this.settlementList.Refresh(this.currentMode, this.settlementList.CurrentMode, ref this.CurrentEmpireWideCache, ref this.CurrentMergeTerritoriesCache);
		}

		[PresentationShortcut(PresentationGameShortcut.ShortcutAllSettlementScreen, "Presentation.Game.{0}")]
		private static void ShortcutAllSettlementScreen()
		{
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			// The shortcut toggles the window. Closing is always allowed, but opening is blocked
			// when FillAllSettlementsFailureFlags reports any failure for the current empire.
			bool newVisibility = !window.Shown;
			if (newVisibility)
			{
				UIFailureFlags failureFlags = 0;
				GameUtils.FillAllSettlementsFailureFlags(ref GameUtils.GetCurrentEmpireInfo(), ref failureFlags);
				newVisibility &= (failureFlags == 0);
			}
			WindowsUtils.UpdateWindowVisibility(window, newVisibility, false);
		}

		private void SetupListingMode()
		{
			this.empireWide.UITransform.VisibleSelf = false;
			this.cultureAndWondersPanel.UITransform.VisibleSelf = ScenarioUtils.AreArtificialWondersEnabled;
			this.tabsGroup.UITransform.VisibleSelf = true;
			// The Count value is only a placeholder; both branches below overwrite it.
			AllSettlementsWindow_SettlementsList.Mode defaultMode = AllSettlementsWindow_SettlementsList.Mode.Count;
			// Status slot 4 is the count the Cities tab shows in RefreshTab_Listing. With no
			// settlements there, the window opens on Outposts instead.
			if (Snapshots.AllSettlementsWindowSnapshot.PresentationData.LocalSettlementsCountPerSettlementStatus[4] > 0)
			{
				defaultMode = AllSettlementsWindow_SettlementsList.Mode.Cities;
			}
			else
			{
				defaultMode = AllSettlementsWindow_SettlementsList.Mode.Outposts;
			}
			this.SetMode(defaultMode, true);
		}

		private void SetupEmpireWideMode()
		{
			this.cultureAndWondersPanel.UITransform.VisibleSelf = false;
			this.tabsGroup.UITransform.VisibleSelf = false;
			GameSnapshot snapshot = Snapshots.GameSnapshot;
			// Subscribing to game snapshot changes lets Refresh re-check the pool slot whenever
			// game presentation data changes. OnBeginHide removes the subscription.
			snapshot.PresentationDataChanged = (Action)Delegate.Combine(snapshot.PresentationDataChanged, new Action(this.Dirtyfy));
			// The tab strip is hidden, so the list is fixed on the Cities tab for this mode.
			this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Cities, true);
			this.empireWide.Bind(ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[this.CurrentEmpireWideCache.PoolIndex]);
			this.empireWide.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// With neither attach nor absorb enabled, the window logs an error and closes. Non-city
		/// settlements hide the tab strip and list on Cities. A City shows the tab strip only when
		/// absorbing is visible, and selects Cities when absorbing is enabled or Outposts
		/// otherwise. When absorbing is not visible, a City stays on Outposts alone.
		/// </summary>
		private void SetupMergeTerritoriesMode()
		{
			this.empireWide.UITransform.VisibleSelf = false;
			this.cultureAndWondersPanel.UITransform.VisibleSelf = false;
			int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(this.CurrentMergeTerritoriesCache.SettlementGuid);
			ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
			GameUtils.Settlement.Merge.IsAttachOutpostModeVisible(ref settlementInfo);
			bool isAbsorbCityModeVisible = GameUtils.Settlement.Merge.IsAbsorbCityModeVisible(ref settlementInfo);
			bool isAttachOutpostModeEnabled = GameUtils.Settlement.Merge.IsAttachOutpostModeEnabled(ref settlementInfo);
			bool isAbsorbCityModeEnabled = GameUtils.Settlement.Merge.IsAbsorbCityModeEnabled(ref settlementInfo);
			if (!isAttachOutpostModeEnabled && !isAbsorbCityModeEnabled)
			{
				Diagnostics.LogError("Settlement '" + settlementInfo.EntityName.ToString() + "' cannot be attached to an outpost or absorbed with a City. AllSettlementsWindow should not have been opened?");
				WindowsUtils.HideWindow(this, false);
				return;
			}
			switch (settlementInfo.SettlementStatus)
			{
			case SettlementStatuses.Inactive:
			case SettlementStatuses.ActiveTownship:
			case SettlementStatuses.Outpost:
			case SettlementStatuses.Conquered:
				this.tabsGroup.UITransform.VisibleSelf = false;
				this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Cities, true);
				return;
			case SettlementStatuses.City:
				if (isAbsorbCityModeVisible)
				{
					if (isAbsorbCityModeEnabled)
					{
						this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Cities, true);
					}
					else
					{
						this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Outposts, true);
					}
					this.tabsGroup.UITransform.VisibleSelf = true;
					return;
				}
				this.SetMode(AllSettlementsWindow_SettlementsList.Mode.Outposts, true);
				this.tabsGroup.UITransform.VisibleSelf = false;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// The Cities tab counts status slot 4, and the Outposts tab sums slots 1, 2, 3 and 5. For
		/// example, counts of 0, 3, 1 and 0 give 4 on the Outposts tab. A tab with a zero count is
		/// not interactive.
		/// </summary>
		private void RefreshTab_Listing(AllSettlementsWindow_ListTab tab)
		{
			int[] settlementsCountPerSettlementStatus = Snapshots.AllSettlementsWindowSnapshot.PresentationData.LocalSettlementsCountPerSettlementStatus;
			int newCount = 0;
			switch (tab.Mode)
			{
			case AllSettlementsWindow_SettlementsList.Mode.Cities:
				newCount = settlementsCountPerSettlementStatus[4];
				break;
			case AllSettlementsWindow_SettlementsList.Mode.Outposts:
				newCount = (settlementsCountPerSettlementStatus[2] + settlementsCountPerSettlementStatus[1] + settlementsCountPerSettlementStatus[3] + settlementsCountPerSettlementStatus[5]);
				break;
			}
			tab.RefreshCount(newCount);
			tab.UITransform.InteractiveSelf = (newCount > 0);
		}

		/// <summary>
		/// The count comes from the snapshot's attachable totals. The tab is interactive only with
		/// a positive count and no remaining failure bits; for example, 2 attachable outposts with
		/// a non-zero OutpostsTabFailureFlags shows 2 but cannot be clicked.
		/// </summary>
		private void RefreshTab_MergeTerritories(AllSettlementsWindow_ListTab tab)
		{
			int newCount = 0;
			FailureFlags failureFlags = 0;
			switch (tab.Mode)
			{
			case AllSettlementsWindow_SettlementsList.Mode.Cities:
				newCount = Snapshots.AllSettlementsWindowSnapshot.PresentationData.NumberOfAttachableCities;
				failureFlags = this.CurrentMergeTerritoriesCache.CitiesTabFailureFlags;
				break;
			case AllSettlementsWindow_SettlementsList.Mode.Outposts:
				newCount = Snapshots.AllSettlementsWindowSnapshot.PresentationData.NumberOfAttachableOutposts;
				failureFlags = this.CurrentMergeTerritoriesCache.OutpostsTabFailureFlags;
				break;
			}
			tab.RefreshCount(newCount);
			tab.UITransform.InteractiveSelf = (newCount > 0 && failureFlags == 0);
		}

		/// <summary>
		/// Tabs are left untouched in EmpireWide mode, where the strip is hidden. The
		/// null-conditional length makes this a no-op before PostLoad and after PreUnload.
		/// </summary>
		private void RefreshTabs()
		{
			int[] settlementsCountPerSettlementStatus = Snapshots.AllSettlementsWindowSnapshot.PresentationData.LocalSettlementsCountPerSettlementStatus;
			int i = 0;
			int len = this.allTabsPerListMode?.Length ?? 0;
			while (i < len)
			{
				AllSettlementsWindow_ListTab tab = this.allTabsPerListMode[i];
				if (!(tab == null))
				{
					switch (this.currentMode)
					{
					case AllSettlementsWindow.Mode.Listing:
						this.RefreshTab_Listing(tab);
						break;
					case AllSettlementsWindow.Mode.MergeTerritories:
						this.RefreshTab_MergeTerritories(tab);
						break;
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Returns early when the list is already in this mode, so repeated setup calls do not hide
		/// and re-show it. Otherwise the tab whose index equals (int)mode becomes active. The list
		/// is hidden at once, refreshed for the new mode with both caches, and then shown.
		/// </summary>
		private void SetMode(AllSettlementsWindow_SettlementsList.Mode mode, bool instant)
		{
			if (mode == this.settlementList.CurrentMode)
			{
				return;
			}
			int modeInt = (int)mode;
			int i = 0;
			int len = this.allTabsPerListMode?.Length ?? 0;
			while (i < len)
			{
				AllSettlementsWindow_ListTab tab = this.allTabsPerListMode[i];
				if (tab != null)
				{
					tab.SetState(modeInt == i);
				}
				i++;
			}
			this.settlementList.Hide(true);
			this.settlementList.Refresh(this.currentMode, mode, ref this.CurrentEmpireWideCache, ref this.CurrentMergeTerritoriesCache);
			this.settlementList.Show(instant);
		}

		private void ListTab_Switch(AllSettlementsWindow_SettlementsList.Mode mode)
		{
			this.SetMode(mode, false);
		}

		/// <summary>
		/// Toggling god mode only marks the window dirty, so the next Refresh recomputes counts and
		/// flags.
		/// </summary>
		private void GodMode_Toggled(bool toggled)
		{
			this.Dirtyfy();
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			WindowsUtils.HideWindow(this, false);
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private CultureAndWondersPanel cultureAndWondersPanel;

		[SerializeField]
		private AllSettlementsWindow_EmpireWide empireWide;

		[SerializeField]
		private AllSettlementsWindow_SettlementsList settlementList;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton closeButton;

		[Header("Tabs")]
		[SerializeField]
		private UITransform tabsGroup;

		[SerializeField]
		private AllSettlementsWindow_ListTab tabSample;

		/// <summary>
		/// Indexed by (int) of the list mode. It is null before PostLoad and after PreUnload.
		/// </summary>
		private AllSettlementsWindow_ListTab[] allTabsPerListMode;

		private int[] countsPerListMode;

		private AllSettlementsWindow.Mode currentMode;

		/// <summary>
		/// Public and passed by ref to the settlement list. It holds Empty except while in
		/// EmpireWide mode.
		/// </summary>
		[NonSerialized]
		public AllSettlementsWindow.EmpireWideCache CurrentEmpireWideCache = AllSettlementsWindow.EmpireWideCache.Empty;

		/// <summary>
		/// Its failure flags are written in place by Refresh and read by
		/// RefreshTab_MergeTerritories.
		/// </summary>
		[NonSerialized]
		public AllSettlementsWindow.MergeTerritoriesCache CurrentMergeTerritoriesCache = AllSettlementsWindow.MergeTerritoriesCache.Empty;

		/// <summary>
		/// A value of -1 means no empire-wide frame has been recorded.
		/// </summary>
		private int lastEmpireWideFrame = -1;

		[CanGenerateUIMapper(Prefix = "AllSettlementsMode")]
		public enum Mode
		{
			Listing,
			EmpireWide,
			MergeTerritories
		}

		/// <summary>
		/// Identifies a construction by its pool slot together with its definition name and tile,
		/// so a slot reused by another construction can be detected.
		/// </summary>
		public struct EmpireWideCache
		{
			public EmpireWideCache(ref EmpireWideConstructionInfo empireWideConstructionInfo, int poolIndex)
			{
				this.PoolIndex = poolIndex;
				this.DefinitionName = empireWideConstructionInfo.Definition.Name;
				this.TileIndex = empireWideConstructionInfo.TileIndex;
			}

			private EmpireWideCache(int poolIndex, StaticString name, int tileIndex)
			{
				this.PoolIndex = poolIndex;
				this.DefinitionName = name;
				this.TileIndex = tileIndex;
			}

			/// <summary>
			/// Index and tile of -1 mark the cache as unset. It must not be used to index the pool.
			/// </summary>
			public static readonly AllSettlementsWindow.EmpireWideCache Empty = new AllSettlementsWindow.EmpireWideCache(-1, StaticString.Empty, -1);

			public readonly int PoolIndex;

			public readonly StaticString DefinitionName;

			public readonly int TileIndex;
		}

		/// <summary>
		/// Holds the merge target's guid and one failure mask per tab. The masks are mutable
		/// because Refresh rewrites them through the window's field.
		/// </summary>
		public struct MergeTerritoriesCache
		{
			public MergeTerritoriesCache(ulong settlementGuid)
			{
				this.SettlementGuid = settlementGuid;
				this.OutpostsTabFailureFlags = 0;
				this.CitiesTabFailureFlags = 0;
			}

			public static readonly AllSettlementsWindow.MergeTerritoriesCache Empty = new AllSettlementsWindow.MergeTerritoriesCache(0UL);

			public readonly ulong SettlementGuid;

			public FailureFlags OutpostsTabFailureFlags;

			public FailureFlags CitiesTabFailureFlags;
		}
	}
}
