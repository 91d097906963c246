/*
 * Builds and drives the settlement screen panel that lists what the local empire can construct in
 * a selected outpost or city. The owning screen calls PostLoad once, after Load has run, then
 * Bind/Unbind for each selected settlement, and PreUnload at the end. On each Refresh the panel
 * reads the settlement cursor snapshot, settles the buyout mode and action type, sorts the
 * available constructions and filters them into six per-section lists, then updates category
 * counts and tabs and hands the lists to whichever child view matches the current section. The
 * current section, the current buyout action type, the filtered lists and the per-category counts
 * are shared state across these steps. Most input handlers only call Dirtyfy and leave the
 * recomputation to Refresh.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
    public class SettlementScreen_AvailableConstructionsPanel : UIPanel, ISettlementScreenPanel {
        /// <summary>
        /// The three buyout action types, one per reserved buyout item.
        /// ReserveBuyoutActionTypeItems binds items in this order, so it also sets their on-screen
        /// order.
        /// </summary>
        private static readonly ActionType[] BuyoutActionTypes = new ActionType[3] {
            ActionType.SettlementBuyoutExploitationCost,
            ActionType.SettlementBuyoutInfluenceCost,
            ActionType.SettlementBuyoutPopulationCost
        };

        /// <summary>
        /// When this toggle is on, IsAvailableConstructionValid drops every entry whose combined
        /// failure flags are not None, leaving only entries that can be built right now.
        /// </summary>
        [SerializeField]
        [Header("Header")]
        private UIToggle viewOnlyBuildableToggle;

        /// <summary>
        /// Two-state slider bound in PostLoad: the start state maps to ViewingMode.Item and the end
        /// state (Toggle.State true) maps to ViewingMode.List.
        /// </summary>
        [SerializeField]
        private UIToggleWithSlider viewingModeToggle;

        /// <summary>
        /// Droplist bound to every ConstructibleCategory value. Refresh casts its SelectedIndex
        /// straight to ConstructibleCategory, and CollectAndSortAvailableConstructions treats
        /// Undefined as "no category filter".
        /// </summary>
        [SerializeField]
        private UIDropList constructibleFiltersDroplist;

        [SerializeField]
        [Header("Tabs")]
        private UITable1D tabsLayout;

        [SerializeField]
        private SettlementScreen_ConstructibleSectionTabItem tabSample;

        /// <summary>
        /// One tab per constructible section, sorted by constructibleSectionTabItemComparer after
        /// reservation. An array index is therefore not the section value, and lookups go through
        /// GetConstructibleSectionTabItemIndex.
        /// </summary>
        private SettlementScreen_ConstructibleSectionTabItem[] allTabsPerConstructibleSection;

        [SerializeField]
        [Header("Buyout")]
        private UIToggleWithSlider buyoutModeToggle;

        [SerializeField]
        private UITransform buyoutActionTypeItemsTable;

        [SerializeField]
        private SettlementScreen_BuyoutActionTypeItem buyoutActionTypeItemSample;

        /// <summary>
        /// Buyout items in BuyoutActionTypes order. Null outside PostLoad/PreUnload, and every loop
        /// over it checks for that.
        /// </summary>
        private SettlementScreen_BuyoutActionTypeItem[] allBuyoutActionTypeItems;

        [SerializeField]
        [Header("Constructible Sections")]
        private SettlementScreen_AllAvailableConstructions allAvailableConstructions;

        [SerializeField]
        private SettlementScreen_ConstructibleSectionAvailableConstructions constructibleSectionAvailableConstructions;

        /// <summary>
        /// Section whose view is shown. It starts at None so the forced first call in PostLoad
        /// always gets past the "unchanged" check.
        /// </summary>
        [NonSerialized]
        private ConstructibleSection currentConstructibleSection = ConstructibleSection.None;

        /// <summary>
        /// None whenever buyout mode is off. In buyout mode, CollectAndSortAvailableConstructions
        /// passes it to ComputeBuyoutFailureFlags, so it decides which entries count as buildable.
        /// </summary>
        [NonSerialized]
        private ActionType currentBuyoutActionType = ActionType.None;

        private ISettlementScreen settlementScreen;

        /// <summary>
        /// Six lists indexed by (int)ConstructibleSection and rebuilt on every Refresh. The
        /// AllConstructibles list receives every entry that passes the filters, and each other list
        /// receives only entries mapped to its own section.
        /// </summary>
        private ListOfStruct<AvailableConstructionInfo>[] filteredAvailableConstructionInfos;

        /// <summary>
        /// Scratch buffer for sorting. It is passed to CopyTo by ref so the call can replace it,
        /// and only its first AvailableConstructionInfos.Length entries are sorted and read.
        /// </summary>
        private AvailableConstructionInfo[] sortedAvailableConstructionInfo = new AvailableConstructionInfo[0];

        private ConstructibleCategoryFilterItem currentConstructibleCategoryFilterItem;

        private ConstructibleCategoryFilterItem[] constructibleCategoryFilterItems;

        /// <summary>
        /// Valid-entry count per category, indexed by (int)ConstructibleCategory and allocated in
        /// Load. The Undefined slot holds the total over all categories, because every valid entry
        /// adds one there.
        /// </summary>
        private int[] constructibleCountPerConstructibleCategory;

        /// <summary>
        /// Reused comparer instance, so sorting tabs does not allocate a new one.
        /// </summary>
        private ConstructibleSectionTabItemComparer constructibleSectionTabItemComparer = new ConstructibleSectionTabItemComparer();
        bool ISettlementScreenPanel.Shown {
            get {
                return base.Shown;
            }
        }
        /// <summary>
        /// Read from the slider's raw state. For outposts RefreshBuyoutMode turns this state on
        /// while the toggle stays hidden, so true here does not mean the user enabled it.
        /// </summary>
        public bool IsInBuyoutMode {
            get {
                return buyoutModeToggle.Toggle.State;
            }
        }

        public ActionType CurrentBuyoutActionType {
            get {
                return currentBuyoutActionType;
            }
        }

        /// <summary>
        /// Mirrors the toggle used by IsAvailableConstructionValid to hide unbuildable entries.
        /// </summary>
        public bool ViewOnlyBuildable {
            get {
                return viewOnlyBuildableToggle.State;
            }
        }

        void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant) {
            UpdateVisibility(visibility, instant);
        }

        void ISettlementScreenPanel.Dirtyfy() {
            Dirtyfy();
        }

        /// <summary>
        /// Order matters here. The settlement screen is stored before the child views receive it.
        /// The droplist item binder reads constructibleCountPerConstructibleCategory, which Load
        /// allocates. Tabs and the filtered lists must exist before SetConstructibleSection looks
        /// up a tab and may refresh content. The forced call with status Undefined only takes
        /// effect if the AllConstructibles tab's ShouldBeShown accepts Undefined; otherwise it logs
        /// and the section stays None.
        /// </summary>
        void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen) {
            this.settlementScreen = settlementScreen;
            allAvailableConstructions.PostLoad(this.settlementScreen, this);
            constructibleSectionAvailableConstructions.PostLoad(this.settlementScreen, this);
            LoadFilterDroplist();
            ReserveTabItems();
            filteredAvailableConstructionInfos = new ListOfStruct<AvailableConstructionInfo>[6];
            // Fills each of the six slots with an empty list, so later Clear and Add calls never
            // hit a null slot.
            for (int i = filteredAvailableConstructionInfos.Length; i-- > 0;) {
                filteredAvailableConstructionInfos[i] = new ListOfStruct<AvailableConstructionInfo>();
            }

            // Binding the slider ends to the ViewingMode mappers is what lets Bind and the
            // shortcut translate toggle state to and from List/Item.
            viewingModeToggle.BindStart(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(ViewingMode.Item));
            viewingModeToggle.BindEnd(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(ViewingMode.List));
            SetConstructibleSection(SettlementStatuses.Undefined, ConstructibleSection.AllConstructibles, true);
            ReserveBuyoutActionTypeItems();
            SetBuyoutActionType(ActionType.None, true);
        }

        /// <summary>
        /// Undoes PostLoad: unhooks the droplist, unbinds both child views, releases tab and buyout
        /// items and unbinds the slider.
        /// </summary>
        void ISettlementScreenPanel.PreUnload() {
            this.settlementScreen = null;
            UnloadFilterDroplist();
            allAvailableConstructions.PreUnload();
            constructibleSectionAvailableConstructions.PreUnload();
            ReleaseTabItems();
            viewingModeToggle.Unbind();
            ReleaseBuyoutActionTypeItems();
        }

        void ISettlementScreenPanel.OnPresentationStarted() {
            // Each new presentation starts with every constructible listed, whatever the toggle
            // was left at.
            viewOnlyBuildableToggle.State = false;
            allAvailableConstructions.OnPresentationStarted();
            constructibleSectionAvailableConstructions.OnPresentationStarted();
        }

        void ISettlementScreenPanel.OnPresentationShuttingDown() {
            allAvailableConstructions.OnPresentationShuttingDown();
            constructibleSectionAvailableConstructions.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Shown only for outposts or cities owned by the local empire, not flagged IsUnderSiege,
        /// and while the owning screen's AvailableConstructionsToggleState is on. For example, a
        /// local city under siege returns false even with the toggle on.
        /// </summary>
        bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData) {
            bool isOutpostOrCity = settlementData.SettlementStatus == SettlementStatuses.Outpost
                        || settlementData.SettlementStatus == SettlementStatuses.City;
            bool isLocalEmpire = settlementData.EmpireIndex
                                 == Snapshots
                                     .GameSnapshot
                                     .PresentationData
                                     .LocalEmpireInfo
                                     .EmpireIndex;
            bool isUnderSiege = (settlementData.CityFlags
                          & SettlementFlags.IsUnderSiege)
                         != 0;
            return (isOutpostOrCity && isLocalEmpire) && (!isUnderSiege && settlementScreen.AvailableConstructionsToggleState);
        }

        /// <summary>
        /// The viewing mode is restored from the persisted setting. The last-selected GUID decides
        /// whether this is a return to the same settlement, which keeps the section and buyout
        /// state, or a new one, which resets the filter, the section and the buyout toggle.
        /// </summary>
        void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData) {
            allAvailableConstructions.Bind(settlementData);
            bool state = SettingUtils.SettingService.ConstructibleViewingMode
                         == ViewingMode.List;
            viewingModeToggle.SetState(state, true);
            ref SettlementScreen.LastSelectedSettlementInfo lastSelectedInfo = ref this
                .settlementScreen.LastSelectedSettlementInfo;
            bool sameSettlementWasSelectedLast = settlementData.SettlementGUID
                                                 == lastSelectedInfo.LastSelectedSettlementGUID;
            // A different settlement starts with the droplist back on its first entry, so a
            // category filter does not carry over between settlements.
            if (!sameSettlementWasSelectedLast)
                constructibleFiltersDroplist.SelectIndex(0, false, true);

            ConstructibleSection constructibleSection;
            if (!sameSettlementWasSelectedLast)
                constructibleSection = ConstructibleSection.AllConstructibles;
            else
                constructibleSection = currentConstructibleSection;

            // The force flag equals sameSettlementWasSelectedLast. On the same settlement the
            // unchanged section is still rebound against the new snapshot. On a new settlement the
            // switch to AllConstructibles does nothing when All is already current, since
            // allAvailableConstructions was already bound above.
            SetConstructibleSection(
                    settlementData.SettlementStatus,
                    constructibleSection,
                    sameSettlementWasSelectedLast,
                    true);
            // canResetState is true only for a new settlement, so the buyout toggle keeps its
            // user-chosen state while the same settlement stays selected.
            RefreshBuyoutMode(
                    settlementData.SettlementStatus,
                    !sameSettlementWasSelectedLast);
            allAvailableConstructions.ResetScrollview();
        }

        void ISettlementScreenPanel.Unbind() {
            allAvailableConstructions.Unbind();
            constructibleSectionAvailableConstructions.Unbind();
        }

        /// <summary>
        /// Child toggles and the droplist are loaded before base.Load. Handlers are hooked here and
        /// unhooked in Unload, so toggle switches reach the panel for the whole loaded lifetime,
        /// not only between PostLoad and PreUnload.
        /// </summary>
        protected override void Load() {
            constructibleFiltersDroplist.LoadIfNecessary();
            viewOnlyBuildableToggle.LoadIfNecessary();
            buyoutModeToggle.LoadIfNecessary();
            viewingModeToggle.LoadIfNecessary();
            base.Load();
            // One slot per ConstructibleCategory name. Indexing by (int)category assumes the enum
            // values run from 0 up to its name count minus one.
            constructibleCountPerConstructibleCategory = new int[
                    Enum.GetNames(
                            typeof(ConstructibleCategory))
                            .Length];
            viewOnlyBuildableToggle.Switch +=
                    new Action<IUIToggle, bool>(
                            this
                                    .ViewOnlyBuildableToggle_Switch);
            buyoutModeToggle.Switch +=
                    new Action<bool>(
                            this.BuyoutModeToggle_Switch);
            viewingModeToggle.Switch +=
                    new Action<bool>(
                            this.ViewingModeToggle_Switch);
        }

        /// <summary>
        /// Releases the count array and the filtered lists and unhooks the three toggle handlers
        /// that Load added.
        /// </summary>
        protected override void Unload() {
            constructibleCountPerConstructibleCategory = null;
            filteredAvailableConstructionInfos = null;
            viewOnlyBuildableToggle.Switch -=
                    new Action<IUIToggle, bool>(
                            this
                                    .ViewOnlyBuildableToggle_Switch);
            buyoutModeToggle.Switch -=
                    new Action<bool>(
                            this.BuyoutModeToggle_Switch);
            viewingModeToggle.Switch -=
                    new Action<bool>(
                            this.ViewingModeToggle_Switch);
            base.Unload();
        }

        protected override void Refresh() {
            base.Refresh();
            SettlementCursorSnapshot.Data presentationData = Snapshots
                                                             .SettlementCursorSnapshot
                                                             .PresentationData;
            // Captured before RefreshBuyoutMode changes it, so it tells whether the toggle was
            // visible, meaning a city, at the last Bind or Refresh. For an outpost it is false, so
            // every Refresh resets the hidden toggle to on and the action type to the influence
            // cost.
            bool shown = buyoutModeToggle.UITransform.VisibleSelf;
            RefreshBuyoutMode(presentationData.SettlementStatus, !shown);
            // Runs after RefreshBuyoutMode so item selection states use the action type it may
            // just have changed.
            RefreshBuyoutActionTypeItems(
                    presentationData,
                    currentBuyoutActionType);
            ConstructibleCategory selectedConstructibleFilter =
                    (ConstructibleCategory)constructibleFiltersDroplist
                            .SelectedIndex;
            // Must come after the buyout steps, because the failure flags it computes depend on
            // IsInBuyoutMode and currentBuyoutActionType. It must also come before the filter
            // items and tabs, which read the counts and lists it fills.
            CollectAndSortAvailableConstructions(selectedConstructibleFilter);
            RefreshConstructibleCategoryFilterItems(
                    selectedConstructibleFilter);
            // Tabs are refreshed before the content because RefreshTabs can switch an emptied
            // section back to AllConstructibles.
            RefreshTabs(presentationData);
            RefreshCurrentConstructibleSection();
            // The buyout type selector appears only in buyout mode on a settlement whose toggle
            // was already visible. Outposts are in buyout mode through the hidden toggle but never
            // show the selector.
            buyoutActionTypeItemsTable.UITransform.VisibleSelf =
                    IsInBuyoutMode
                    && shown;
            RefreshStampTags(presentationData);
        }

        /// <summary>
        /// Keyboard shortcut that acts only while both the settlement screen and this panel are
        /// shown. It flips the view-only state through ChangeViewOnlyAvailableConstructiblesValue
        /// and plays the toggle sound itself, since no click happened.
        /// </summary>
        [PresentationShortcut(
            PresentationGameShortcut
                .ShortcutToggleSettlementOnlyBuildableDisplay)]
        private static void ShortcutToggleSettlementOnlyBuildableDisplay() {
            SettlementScreen windowByType = WindowsUtils.GetWindow<SettlementScreen>();
            if (!windowByType.Shown)
                return;

            SettlementScreen_AvailableConstructionsPanel
                    availableConstructionsWindow =
                            windowByType
                                    .AvailableConstructionsPanel;
            if (!availableConstructionsWindow.Shown)
                return;

            bool state = !availableConstructionsWindow
                    .viewOnlyBuildableToggle.State;
            availableConstructionsWindow
                    .ChangeViewOnlyAvailableConstructiblesValue(state);
            availableConstructionsWindow.viewOnlyBuildableToggle
                    .TryTriggerAudioEvent(
                            state
                                    ? InteractivityEventIdentifiers
                                            .SwitchOn
                                    : InteractivityEventIdentifiers
                                            .SwitchOff);
        }

        /// <summary>
        /// Flips the viewing mode from the keyboard. ChangeViewingMode is called explicitly after
        /// SetState, and it returns early when the setting already matches, so a Switch event
        /// raised by SetState causes no second change.
        /// </summary>
        [PresentationShortcut(
            PresentationGameShortcut.ShortcutToggleSettlementListDisplay)]
        private static void ShortcutToggleSettlementListDisplay() {
            SettlementScreen windowByType = WindowsUtils.GetWindow<SettlementScreen>();
            if (!windowByType.Shown)
                return;

            SettlementScreen_AvailableConstructionsPanel
                    availableConstructionsWindow =
                            windowByType
                                    .AvailableConstructionsPanel;
            if (!availableConstructionsWindow.Shown)
                return;

            bool isListMode = !availableConstructionsWindow.viewingModeToggle.Toggle
                                    .State;
            availableConstructionsWindow.viewingModeToggle.SetState(
                    isListMode,
                    false);
            availableConstructionsWindow.ChangeViewingMode(
                    isListMode
                            ? ViewingMode.List
                            : ViewingMode.Item,
                    true);
            availableConstructionsWindow.viewingModeToggle.Toggle
                    .TryTriggerAudioEvent(
                            isListMode
                                    ? InteractivityEventIdentifiers.SwitchOn
                                    : InteractivityEventIdentifiers.SwitchOff);
        }

        /// <summary>
        /// Only allowed while the buyout toggle is visible and interactive, so the shortcut cannot
        /// change buyout mode on outposts. Dirtyfy is needed because RefreshBuyoutMode, run in
        /// Refresh, is what picks the action type for the new state.
        /// </summary>
        [PresentationShortcut(
            PresentationGameShortcut.ShortcutToggleSettlementBuyout)]
        private static void ShortcutToggleSettlementBuyout() {
            SettlementScreen windowByType = WindowsUtils.GetWindow<SettlementScreen>();
            if (!windowByType.Shown)
                return;

            SettlementScreen_AvailableConstructionsPanel
                    availableConstructionsWindow =
                            windowByType
                                    .AvailableConstructionsPanel;
            if (!availableConstructionsWindow.Shown
                || (!availableConstructionsWindow.buyoutModeToggle
                            .UITransform.VisibleSelf
                    || !availableConstructionsWindow.buyoutModeToggle
                                .UITransform.InteractiveSelf))
                return;

            bool isBuyoutMode = !availableConstructionsWindow.buyoutModeToggle.Toggle
                                    .State;
            availableConstructionsWindow.buyoutModeToggle.SetState(
                    isBuyoutMode,
                    false);
            availableConstructionsWindow.buyoutModeToggle.Toggle
                    .TryTriggerAudioEvent(
                            isBuyoutMode
                                    ? InteractivityEventIdentifiers.SwitchOn
                                    : InteractivityEventIdentifiers.SwitchOff);
            availableConstructionsWindow.Dirtyfy();
        }

        /// <summary>
        /// Binds one droplist item per ConstructibleCategory value and caches the filter item
        /// components of the list and of the current-item display.
        /// RefreshConstructibleCategoryFilterItems later updates their counts without rebinding.
        /// </summary>
        private void LoadFilterDroplist() {
            constructibleFiltersDroplist.Configure(
                    new UIDropList.BindItemDelegate(
                            BindConstructibleFiltersDropListItem),
                    new UIDropList.UnbindItemDelegate(
                            UnbindDropListItem));
            constructibleFiltersDroplist.SelectionChange +=
                    new Action<IUIDropList, int>(
                            ConstructibleFiltersDroplist_SelectionChange);
            constructibleFiltersDroplist.Bind(
                    Enum.GetValues(
                            typeof(ConstructibleCategory)));
            // RefreshConstructibleCategoryFilterItems treats position i in this array as category
            // i, so the child order is expected to follow enum order.
            constructibleCategoryFilterItems =
                    ((Component)constructibleFiltersDroplist.ItemsTable)
                    .GetComponentsInChildren<
                            ConstructibleCategoryFilterItem>();
            currentConstructibleCategoryFilterItem =
                    ((Component)constructibleFiltersDroplist.CurrentItem)
                    .GetComponent<
                            ConstructibleCategoryFilterItem>();
            constructibleFiltersDroplist.SelectIndex(0, true, true);
        }

        /// <summary>
        /// Reverses LoadFilterDroplist. The current-item display is unbound here by hand.
        /// </summary>
        private void UnloadFilterDroplist() {
            constructibleFiltersDroplist.SelectionChange -=
                    new Action<IUIDropList, int>(
                            ConstructibleFiltersDroplist_SelectionChange);
            constructibleFiltersDroplist.Unbind();
            constructibleCategoryFilterItems = null;
            currentConstructibleCategoryFilterItem.Unbind();
            currentConstructibleCategoryFilterItem = null;
        }

        /// <summary>
        /// Reserves six tab children from tabSample and binds them to section values 0 to 5 in
        /// turn, hiding any surplus children. The array is then sorted by the comparer and sibling
        /// indices are rewritten, so the on-screen order follows SortPriority rather than enum
        /// order.
        /// </summary>
        private void ReserveTabItems() {
            int count = 6;
            tabsLayout.UITransform.ReserveChildren(count, tabSample.transform, "Item");
            allTabsPerConstructibleSection =
                    new SettlementScreen_ConstructibleSectionTabItem[count];
            int index = 0;
            SettlementScreen_ConstructibleSectionTabItem[]
                            childTabItems =
                                    ((Component)tabsLayout)
                                            .GetComponentsInChildren<
                                                    SettlementScreen_ConstructibleSectionTabItem>();
            for (int j = 0; j < count; j++) {
                ConstructibleSection constructibleSection =
                        (ConstructibleSection)j;
                SettlementScreen_ConstructibleSectionTabItem
                        renderer =
                                childTabItems[index++];
                renderer
                        .Bind(constructibleSection);
                renderer.Switch +=
                        new Action<ConstructibleSection>(
                                this
                                        .ConstructibleSectionTab_Switch);
                renderer.UITransform.VisibleSelf = true;
                allTabsPerConstructibleSection[j] = renderer;
            }

            // Any children beyond the six reserved ones are hidden instead of destroyed.
            for (int childCount = childTabItems.Length; index < childCount; index++)
                childTabItems[index].UITransform.VisibleSelf = false;

            Array.Sort(
                    allTabsPerConstructibleSection,
                    constructibleSectionTabItemComparer);
            // After sorting, the array order becomes the transform order, which drives the layout.
            int tabCount = allTabsPerConstructibleSection.Length;
            for (int tabIndex = 0; tabIndex < tabCount; ++tabIndex)
                allTabsPerConstructibleSection[tabIndex]
                        .UITransform.transform.SetSiblingIndex(
                                tabIndex);
        }

        /// <summary>
        /// Null-tolerant so PreUnload also works when ReserveTabItems never ran. Each tab is
        /// unhooked before it is unbound.
        /// </summary>
        private void ReleaseTabItems() {
            int tabCount = (allTabsPerConstructibleSection == null
                               ? 0
                               : allTabsPerConstructibleSection.Length);
            for (int index = 0; index < tabCount; index++) {
                SettlementScreen_ConstructibleSectionTabItem
                        buttonRenderer =
                                allTabsPerConstructibleSection[index];
                if (buttonRenderer != null) {
                    buttonRenderer.Switch -=
                            new Action<ConstructibleSection>(
                                    this
                                            .ConstructibleSectionTab_Switch);
                    buttonRenderer.Unbind();
                }
            }

            allTabsPerConstructibleSection = null;
        }

        /// <summary>
        /// Shows the tabs allowed for the settlement status, with their construction counts. A tab
        /// with zero entries stays visible but is not interactive. The width each visible tab wants
        /// is taken from the inner layout width, along with one spacing per gap. Example: width 600
        /// and margin 10 leave 580; three tabs wanting 200 each plus two gaps of 8 give 580 - 600 -
        /// 16 = -36, so the tabs are reduced.
        /// </summary>
        private void RefreshTabs(SettlementCursorSnapshot.Data settlementData) {
            int visibleTabCount = 0;
            float availableWidthForTabs = tabsLayout.UITransform.Width
                                          - tabsLayout.Margin * 2f;
            int tabCount = (allTabsPerConstructibleSection == null
                               ? 0
                               : allTabsPerConstructibleSection.Length);
            for (int index = 0; index < tabCount; index++) {
                var tabItem = allTabsPerConstructibleSection[index];
                if (tabItem != null) {
                    bool isShown = tabItem.ShouldBeShown(
                            settlementData
                                    .SettlementStatus);
                    tabItem.UITransform.VisibleSelf = isShown;
                    if (isShown) {
                        int constructionCount =
                                filteredAvailableConstructionInfos[
                                        (int)tabItem
                                                .ConstructibleSection].Length;
                        tabItem.Refresh(constructionCount);
                        tabItem.UITransform.InteractiveSelf =
                                constructionCount
                                > 0;
                        availableWidthForTabs -=
                                tabItem.ComputeWantedWidth();
                        // Spacing is only subtracted from the second visible tab on, since n tabs
                        // have n - 1 gaps.
                        if (visibleTabCount >= 1)
                            availableWidthForTabs -= tabsLayout.Spacing;

                        visibleTabCount++;
                    }
                }
            }

            if (availableWidthForTabs <= 0.0)
                ReduceTabs();

            // If the current section has no entries left after filtering, the view falls back to
            // AllConstructibles. The call is not forced, so it does nothing when All is already
            // current.
            if (filteredAvailableConstructionInfos[
                            (int)currentConstructibleSection]
                        .Length
                <= 0)
                SetConstructibleSection(
                        settlementData
                                .SettlementStatus,
                        ConstructibleSection
                                .AllConstructibles);
        }

        /// <summary>
        /// Called only when the tabs' total wanted width does not fit. Every visible tab gets its
        /// entry count for its reduced form.
        /// </summary>
        private void ReduceTabs() {
            int tabCount = (allTabsPerConstructibleSection == null
                               ? 0
                               : allTabsPerConstructibleSection.Length);
            for (int index = 0; index < tabCount; index++) {
                SettlementScreen_ConstructibleSectionTabItem
                        tabItem =
                                allTabsPerConstructibleSection[index];
                if (tabItem != null
                    && tabItem.UITransform.VisibleSelf) {
                    int constructionCount =
                            filteredAvailableConstructionInfos[
                                    (int)tabItem
                                            .ConstructibleSection].Length;
                    tabItem.Reduce(constructionCount);
                }
            }
        }

        /// <summary>
        /// Trace: a city on a new settlement resets the toggle to off, giving None. A city with the
        /// toggle on and type None defaults to the exploitation cost, while an existing type is
        /// kept. A non-city with the toggle on always gets the influence cost. With the toggle off
        /// the type is always None.
        /// </summary>
        private void RefreshBuyoutMode(
                SettlementStatuses settlementStatus,
                bool canResetState) {
            bool isCity = settlementStatus == SettlementStatuses.City;
            buyoutModeToggle.UITransform.VisibleSelf = isCity;
            if (canResetState)
                buyoutModeToggle.SetState(!isCity, true);

            if (buyoutModeToggle.Toggle.State) {
                if (isCity
                    && currentBuyoutActionType == ActionType.None)
                    SetBuyoutActionType(
                            ActionType.SettlementBuyoutExploitationCost,
                            false);
                else if (!isCity)
                    SetBuyoutActionType(
                            ActionType.SettlementBuyoutInfluenceCost,
                            false);
            } else
                SetBuyoutActionType(ActionType.None, false);
        }

        /// <summary>
        /// Switches the visible view. It returns unless the section changed or force is set. A
        /// section with no tab, or one hidden for this status, is logged and leaves all state
        /// unchanged. Both views are hidden instantly before one is shown again with the caller's
        /// instant flag.
        /// </summary>
        private void SetConstructibleSection(
                SettlementStatuses settlementStatus,
                ConstructibleSection constructibleSection,
                bool force = false,
                bool instant = false) {
            if (currentConstructibleSection == constructibleSection
                && !force)
                return;

            int tabItemIndex = GetConstructibleSectionTabItemIndex(
                    constructibleSection);
            if (tabItemIndex < 0) {
                Diagnostics.LogError(
                        "Couldn't find any valid bound "
                        + typeof(SettlementScreen_ConstructibleSectionTabItem).Name
                        + " to "
                        + typeof(ConstructibleSection).Name
                        + " value: '"
                        + constructibleSection
                        + "'.");
                return;
            }

            SettlementScreen_ConstructibleSectionTabItem constructibleSectionTabItem =
                    allTabsPerConstructibleSection[tabItemIndex];
            if (!constructibleSectionTabItem.ShouldBeShown(
                        settlementStatus)) {
                Diagnostics.LogError(
                        "Trying to set CurrentConstructionTab: '"
                        + constructibleSectionTabItem.gameObject.name
                        + "' but it's hidden. This should not happen!");
                return;
            }

            allAvailableConstructions.Hide(true);
            constructibleSectionAvailableConstructions.Hide(true);
            // Only the per-section view needs rebinding to a new section. It is unbound first only
            // when it was bound to a previous specific section. Switching to All leaves it bound
            // but hidden.
            if (constructibleSection
                != ConstructibleSection.AllConstructibles) {
                if (currentConstructibleSection
                    != ConstructibleSection.AllConstructibles)
                    constructibleSectionAvailableConstructions
                            .Unbind();
                constructibleSectionAvailableConstructions.Bind(
                        Snapshots.SettlementCursorSnapshot
                                .PresentationData,
                        constructibleSection);
            }

            currentConstructibleSection = constructibleSection;
            int tabCount = (allTabsPerConstructibleSection == null
                               ? 0
                               : allTabsPerConstructibleSection.Length);
            // Exactly the tab whose section matches the new current section is put in the selected
            // state.
            for (int index = 0; index < tabCount; index++)
                allTabsPerConstructibleSection[index]
                        ?.SetState(
                                allTabsPerConstructibleSection[index]
                                        .ConstructibleSection
                                == currentConstructibleSection);

            // Content is pushed only while the panel is shown; otherwise the next Refresh fills
            // it.
            if (Shown)
                RefreshCurrentConstructibleSection();

            if (currentConstructibleSection
                == ConstructibleSection.AllConstructibles)
                allAvailableConstructions.Show(instant);
            else
                constructibleSectionAvailableConstructions.Show(instant);
        }

        /// <summary>
        /// Linear search, because after sorting the array is ordered by priority, not by section
        /// value. Returns -1 when no tab is bound to the section or the array is null.
        /// </summary>
        private int GetConstructibleSectionTabItemIndex(
                ConstructibleSection constructibleSection) {
            int tabCount = (allTabsPerConstructibleSection == null
                               ? 0
                               : allTabsPerConstructibleSection.Length);
            for (int index = 0; index < tabCount; index++) {
                if (allTabsPerConstructibleSection[index]
                            .ConstructibleSection
                    == constructibleSection)
                    return index;
            }

            return -1;
        }

        /// <summary>
        /// Gives all six filtered lists to the view matching the current section, then forces a
        /// tutorial window refresh so it can react to the new content.
        /// </summary>
        private void RefreshCurrentConstructibleSection() {
            if (currentConstructibleSection == ConstructibleSection.AllConstructibles)
                allAvailableConstructions.Refresh(filteredAvailableConstructionInfos);
            else
                constructibleSectionAvailableConstructions.Refresh(filteredAvailableConstructionInfos);

            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(true);
        }

        /// <summary>
        /// Clears the six lists and the category counts, copies and sorts the snapshot's entries,
        /// then keeps the entries that pass IsAvailableConstructionValid. Each kept entry is
        /// counted by category before the category filter applies, so the droplist shows counts for
        /// every category whichever one is selected.
        /// </summary>
        private void CollectAndSortAvailableConstructions(
                ConstructibleCategory currentConstructibleCategoryFilter) {
            SettlementCursorSnapshot.Data presentationData = Snapshots
                                                             .SettlementCursorSnapshot
                                                             .PresentationData;
            int filteredInfoCount = filteredAvailableConstructionInfos.Length;
            for (int index = 0; index < filteredInfoCount; ++index)
                filteredAvailableConstructionInfos[index].Clear();

            int categoryCount = (constructibleCountPerConstructibleCategory == null
                                ? 0
                                : constructibleCountPerConstructibleCategory
                                        .Length);
            for (int index = 0; index < categoryCount; index++)
                constructibleCountPerConstructibleCategory[index] = 0;

            presentationData.AvailableConstructionInfos.CopyTo(
                    ref sortedAvailableConstructionInfo,
                    0);
            // Sorts only the live prefix of the buffer, given by the explicit count, with the
            // shared comparison delegate.
            AllocFreeSorter.Sort(
                    sortedAvailableConstructionInfo,
                    presentationData.AvailableConstructionInfos.Length,
                    Helpers.GameUtils.ComparersUtils.AvailableConstructionInfoComparer
                            .CompareRefDelegate);
            int availableConstructionCount = presentationData
                          .AvailableConstructionInfos
                          .Length;
            for (int index = 0; index < availableConstructionCount; index++) {
                ref AvailableConstructionInfo
                        constructiblePresentationOutput =
                                ref
                                sortedAvailableConstructionInfo
                                [index];
                ConstructibleDefinition constructibleDefinition =
                        Utils.GameUtils
                                .GetConstructibleDefinition(
                                        constructiblePresentationOutput
                                                .ConstructibleDefinitionName);
                ConstructionFailureFlags constructionFailureFlags =
                        constructiblePresentationOutput
                                .FailureFlags;
                // Buyout mode adds the failures of paying with the current buyout action type.
                // Normal mode adds the failures computed with the enqueue path. Either is OR-ed
                // onto the entry's base FailureFlags.
                if (IsInBuyoutMode)
                    constructionFailureFlags |=
                            constructiblePresentationOutput
                                    .ComputeBuyoutFailureFlags(
                                            currentBuyoutActionType);
                else
                    constructionFailureFlags |=
                            constructiblePresentationOutput
                                    .ComputeFailureFlagsWithEnqueue();

                if (IsAvailableConstructionValid(
                            constructionFailureFlags,
                            constructibleDefinition)) {
                    ConstructibleTypeUIMapper constructibleTypeUiMapper =
                            Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<
                                    ConstructibleTypeUIMapper>(
                                    constructibleDefinition
                                            .ConstructibleType);
                    if (constructibleTypeUiMapper == null) {
                        Diagnostics.LogError(
                                "Missing "
                                + typeof(ConstructibleTypeUIMapper).Name
                                + " for "
                                + typeof(ConstructibleType).Name
                                + ": '"
                                + constructibleDefinition
                                        .ConstructibleType
                                + "'.");
                        return;
                    }

                    // The Undefined slot counts every valid entry exactly once. Example: two
                    // District entries and one entry whose category is Undefined give Undefined =
                    // 3.
                    if (constructibleDefinition.Category
                        != ConstructibleCategory.Undefined)
                        constructibleCountPerConstructibleCategory
                                [(int)ConstructibleCategory.Undefined]++;
                    constructibleCountPerConstructibleCategory[
                                    (int)constructibleDefinition
                                            .Category]++;
                    // With the Undefined filter every valid entry is listed; otherwise only
                    // entries of the selected category are listed.
                    if (currentConstructibleCategoryFilter
                                == ConstructibleCategory.Undefined
                        || constructibleDefinition
                                   .Category
                        == currentConstructibleCategoryFilter) {
                        // An entry mapped to a specific section goes into both that section's list
                        // and the AllConstructibles list. An entry mapped to AllConstructibles
                        // itself is added once, by the next statement, because this check skips
                        // it.
                        if (constructibleTypeUiMapper.ConstructibleSection
                            != ConstructibleSection
                                .AllConstructibles)
                            filteredAvailableConstructionInfos[
                                            (int)ConstructibleSection
                                                    .AllConstructibles]
                                    .Add(
                                            ref
                                            constructiblePresentationOutput);
                        filteredAvailableConstructionInfos[
                                        (int)constructibleTypeUiMapper.ConstructibleSection]
                                .Add(
                                        ref
                                        constructiblePresentationOutput);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects an entry in four cases: it has any failure while view-only-buildable is on; it
        /// is a Quarter or MiningDistrict whose node is flagged unavailable; it is an extracting
        /// extension district (other than an artificial deposit) when no extractor position is
        /// free; or it is an action with an Undefined action type.
        /// </summary>
        private bool IsAvailableConstructionValid(
                ConstructionFailureFlags availableConstructionFailureFlags,
                ConstructibleDefinition constructibleDefinition) {
            bool isHiddenAsUnbuildable = viewOnlyBuildableToggle.State
                         && availableConstructionFailureFlags
                         != ConstructionFailureFlags.None;
            bool isNodeUnavailable = false;
            // The node-availability failure only hides Quarter and MiningDistrict entries. For
            // other types that flag matters only through the view-only rule.
            if (constructibleDefinition.ConstructibleType
                == ConstructibleType.Quarter
                || constructibleDefinition.ConstructibleType
                == ConstructibleType.MiningDistrict)
                isNodeUnavailable = (availableConstructionFailureFlags
                         & ConstructionFailureFlags
                                 .NodeNotAvailableToConstruct)
                        != 0;
            if (isHiddenAsUnbuildable | isNodeUnavailable)
                return false;

            ExtensionDistrictDefinition extensionDistrictDefinition =
                    constructibleDefinition
                            as
                            ExtensionDistrictDefinition;
            if (extensionDistrictDefinition
                        != null
                && extensionDistrictDefinition.ExtractResource
                && !Snapshots.SettlementCursorSnapshot
                                .PresentationData
                        .IsAnyExtractorPositionAvailable
                && !(extensionDistrictDefinition
                             is
                             ArtificialDepositDistrictDefinition))
                return false;

            ConstructibleActionDefinition actionDefinition =
                    constructibleDefinition
                            as
                            ConstructibleActionDefinition;
            if (actionDefinition
                        != null
                && actionDefinition.ConstructibleActionType
                == ConstructibleActionTypes.Undefined)
                return false;

            return true;
        }

        /// <summary>
        /// Reserves one child per buyout type, binds them in BuyoutActionTypes order and hooks
        /// their Switch. Unlike the tabs, no sort is applied, and surplus children are hidden.
        /// </summary>
        private void ReserveBuyoutActionTypeItems() {
            int length = BuyoutActionTypes.Length;
            buyoutActionTypeItemsTable.ReserveChildren(
                    length,
                    buyoutActionTypeItemSample.transform,
                    "Item");
            allBuyoutActionTypeItems =
                    new
                            SettlementScreen_BuyoutActionTypeItem[length];
            int childIndex = 0;
            SettlementScreen_BuyoutActionTypeItem[]
                            childBuyoutItems =
                                    ((Component)
                                     buyoutActionTypeItemsTable)
                                    .GetComponentsInChildren<
                                            SettlementScreen_BuyoutActionTypeItem>();
            for (int typeIndex = 0; typeIndex < length; ++typeIndex) {
                ActionType buyoutActionType =
                        BuyoutActionTypes[
                                typeIndex];
                SettlementScreen_BuyoutActionTypeItem renderer =
                        childBuyoutItems[
                                childIndex];
                renderer.Bind(buyoutActionType);
                renderer.Switch +=
                        new Action<ActionType>(
                                this
                                        .BuyoutActionTypeItem_Switch);
                renderer.UITransform.VisibleSelf = true;
                allBuyoutActionTypeItems[childIndex] = renderer;
                ++childIndex;
            }

            for (int childCount = childBuyoutItems != null
                                   ? childBuyoutItems.Length
                                   : 0;
                 childIndex < childCount;
                 ++childIndex)
                childBuyoutItems[childIndex].UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// Unhooks, unbinds and hides each buyout item. It is null-tolerant for the case where
        /// ReserveBuyoutActionTypeItems never ran.
        /// </summary>
        private void ReleaseBuyoutActionTypeItems() {
            int itemCount = (allBuyoutActionTypeItems == null
                               ? 0
                               : allBuyoutActionTypeItems.Length);
            for (int index = 0; index < itemCount; index++) {
                SettlementScreen_BuyoutActionTypeItem
                        buttonRenderer =
                                allBuyoutActionTypeItems[index];
                if (buttonRenderer != null) {
                    buttonRenderer.Switch -=
                            new Action<ActionType>(
                                    this
                                            .BuyoutActionTypeItem_Switch);
                    buttonRenderer.Unbind();
                    buttonRenderer.UITransform.VisibleSelf = false;
                }
            }

            allBuyoutActionTypeItems = null;
        }

        /// <summary>
        /// Only stores the type. The dependent lists and items are rebuilt on the next Refresh, so
        /// callers outside Refresh follow it with Dirtyfy.
        /// </summary>
        private void SetBuyoutActionType(
                ActionType buyoutActionType,
                bool force = false) {
            if (currentBuyoutActionType == buyoutActionType && !force)
                return;

            currentBuyoutActionType = buyoutActionType;
        }

        /// <summary>
        /// Pairs each item with the snapshot's action info for its type (money, influence or
        /// population). Interactivity and failures are refreshed only when UpdateVisibility keeps
        /// the item shown, and a visible item is selected only when its type equals the given one.
        /// </summary>
        private void RefreshBuyoutActionTypeItems(
                SettlementCursorSnapshot.Data settlementData,
                ActionType buyoutActionType) {
            int itemCount = (allBuyoutActionTypeItems == null
                               ? 0
                               : allBuyoutActionTypeItems.Length);
            for (int index = 0; index < itemCount; index++) {
                SettlementScreen_BuyoutActionTypeItem
                        renderer =
                                allBuyoutActionTypeItems[index];
                if (!(allBuyoutActionTypeItems[index]
                              == null)) {
                    if (renderer.BuyoutActionType == ActionType.SettlementBuyoutExploitationCost
                        && renderer.UpdateVisibility(
                                settlementData,
                                ref settlementData
                                        .BuyoutWithMoneyActionInfo))
                        renderer.RefreshInteractivityAndFailures(
                                ref settlementData
                                        .BuyoutWithMoneyActionInfo);
                    if (renderer.BuyoutActionType == ActionType.SettlementBuyoutInfluenceCost
                        && renderer.UpdateVisibility(
                                settlementData,
                                ref settlementData
                                        .BuyoutWithInfluenceActionInfo))
                        renderer.RefreshInteractivityAndFailures(
                                ref settlementData
                                        .BuyoutWithInfluenceActionInfo);
                    if (renderer.BuyoutActionType == ActionType.SettlementBuyoutPopulationCost
                        && renderer.UpdateVisibility(
                                settlementData,
                                ref settlementData
                                        .BuyoutWithPopulationActionInfo))
                        renderer.RefreshInteractivityAndFailures(
                                ref settlementData
                                        .BuyoutWithPopulationActionInfo);
                    if (renderer.UITransform.VisibleSelf)
                        renderer.SetState(
                                renderer.BuyoutActionType
                                == buyoutActionType);
                }
            }
        }

        /// <summary>
        /// Item binder for the droplist. The item is loaded before binding, and its count comes
        /// from the last CollectAndSortAvailableConstructions pass, so all counts are zero before
        /// the first Refresh.
        /// </summary>
        private void BindConstructibleFiltersDropListItem(
                UITransform item,
                object entry) {
            ConstructibleCategoryFilterItem filterItem = ((Component)item)
                    .GetComponent<ConstructibleCategoryFilterItem>();
            ((UIBehaviour)filterItem).LoadIfNecessary();
            ConstructibleCategory constructibleCategory = (ConstructibleCategory)entry;
            filterItem.Bind(constructibleCategory);
            filterItem.Refresh(
                    constructibleCountPerConstructibleCategory[
                            (int)constructibleCategory]);
        }

        private void UnbindDropListItem(UITransform item) {
            ((Component)item)
                    .GetComponent<
                            ConstructibleCategoryFilterItem>()
                    .Unbind();
        }

        /// <summary>
        /// Updates the count on the closed-droplist display for the selected category and on each
        /// list item, using the counts gathered by the latest collection pass.
        /// </summary>
        private void RefreshConstructibleCategoryFilterItems(
                ConstructibleCategory
                        currentConstructibleCategoryFilter) {
            currentConstructibleCategoryFilterItem.Refresh(
                    constructibleCountPerConstructibleCategory[
                            (int)currentConstructibleCategoryFilter]);
            int filterItemCount = (constructibleCategoryFilterItems == null
                                ? 0
                                : constructibleCategoryFilterItems
                                        .Length);
            for (int index = 0; index < filterItemCount; index++) {
                ConstructibleCategory constructibleCategory =
                        (ConstructibleCategory)index;
                constructibleCategoryFilterItems[index]
                        .Refresh(
                                constructibleCountPerConstructibleCategory
                                        [(int)constructibleCategory]);
            }
        }

        /// <summary>
        /// Persists the mode in the settings service, which Bind reads to restore the slider for
        /// the next settlement, then passes it to both views. Nothing happens when the setting
        /// already holds this mode.
        /// </summary>
        private void ChangeViewingMode(
                ViewingMode newViewingMode,
                bool instant = false) {
            if (SettingUtils.SettingService.ConstructibleViewingMode
                == newViewingMode)
                return;

            SettingUtils.SettingService.ConstructibleViewingMode =
                    newViewingMode;
            allAvailableConstructions.ChangeViewingMode(
                    newViewingMode,
                    instant);
            constructibleSectionAvailableConstructions.ChangeViewingMode(
                    newViewingMode,
                    instant);
        }

        /// <summary>
        /// Sets the toggle directly, so this works from both the click handler and the shortcut.
        /// The shown views' scroll positions are reset because their contents are about to change,
        /// and Dirtyfy leads to the refiltering.
        /// </summary>
        private void ChangeViewOnlyAvailableConstructiblesValue(
                bool value) {
            viewOnlyBuildableToggle.State = value;
            if (allAvailableConstructions.Shown)
                allAvailableConstructions.ResetScrollview();
            if (constructibleSectionAvailableConstructions.Shown)
                constructibleSectionAvailableConstructions.ResetScrollview();
            Dirtyfy();
        }

        /// <summary>
        /// The lambda captures settlementData so the tagger sees the same snapshot that Refresh
        /// used.
        /// </summary>
        private void RefreshStampTags(SettlementCursorSnapshot.Data settlementData) {
            StampUtils.RefreshTagsIfLoaded(ref Stamp, (ref UIStamp stamp) => AvailableConstructionPanel_Tagger(ref stamp, settlementData));
        }

        /// <summary>
        /// Help-layer tags: a city gets the buyout or construction mode tag depending on
        /// IsInBuyoutMode, and any other status gets the outpost tag.
        /// </summary>
        private void AvailableConstructionPanel_Tagger(
                ref UIStamp stamp,
                SettlementCursorSnapshot.Data settlementData) {
            if (settlementData.SettlementStatus
                == SettlementStatuses.City) {
                stamp.AddTag(
                        IsInBuyoutMode
                                ? HelpLayerTags.BuyoutModeTag
                                : HelpLayerTags.ConstructionModeTag);
            } else
                stamp.AddTag(HelpLayerTags.OutpostTag);
        }

        /// <summary>
        /// A tab click uses the current snapshot's status. The call is not forced, so clicking the
        /// already-selected tab does nothing.
        /// </summary>
        private void ConstructibleSectionTab_Switch(
                ConstructibleSection constructibleSection) {
            SetConstructibleSection(
                    Snapshots.SettlementCursorSnapshot
                                    .PresentationData
                            .SettlementStatus,
                    constructibleSection);
        }

        private void ConstructibleFiltersDroplist_SelectionChange(
                IUIDropList droplist,
                int selectionIndex) {
            Dirtyfy();
        }

        private void ViewOnlyBuildableToggle_Switch(
                IUIToggle toggle,
                bool state) {
            ChangeViewOnlyAvailableConstructiblesValue(state);
        }

        private void BuyoutModeToggle_Switch(bool state) {
            Dirtyfy();
        }

        /// <summary>
        /// Ignores the event argument and reads the toggle state again. The true state maps to
        /// List, matching the BindEnd mapping in PostLoad.
        /// </summary>
        private void ViewingModeToggle_Switch(bool states) {
            ChangeViewingMode(
                    viewingModeToggle.Toggle.State
                            ? ViewingMode.List
                            : ViewingMode.Item,
                    true);
        }

        /// <summary>
        /// Stores the chosen type, then Dirtyfy so failure flags and item states are recomputed for
        /// it.
        /// </summary>
        private void BuyoutActionTypeItem_Switch(
                ActionType buyoutActionType) {
            SetBuyoutActionType(buyoutActionType);
            Dirtyfy();
        }

        /// <summary>
        /// Orders tabs by their section mapper's SortPriority. When the priorities are equal or
        /// either mapper is missing, it falls back to the numeric section value, which keeps the
        /// order total. Example: priorities 2 and 1 put the second tab first; equal priorities
        /// compare sections 3 and 1 and put section 1 first.
        /// </summary>
        private class ConstructibleSectionTabItemComparer :
                IComparer<
                        SettlementScreen_ConstructibleSectionTabItem> {
            public int Compare(
                    SettlementScreen_ConstructibleSectionTabItem
                            lhs,
                    SettlementScreen_ConstructibleSectionTabItem rhs) {
                ConstructibleSectionUIMapper lhsUiMapper =
                        Utils.DataUtils.EnumUIMappers
                                .GetEnumUIMapper<
                                        ConstructibleSectionUIMapper>(
                                        lhs
                                                .ConstructibleSection);
                ConstructibleSectionUIMapper rhsUiMapper =
                        Utils.DataUtils.EnumUIMappers
                                .GetEnumUIMapper<
                                        ConstructibleSectionUIMapper>(
                                        rhs
                                                .ConstructibleSection);
                if (lhsUiMapper != null
                    && rhsUiMapper != null
                    && lhsUiMapper.SortPriority
                    != rhsUiMapper.SortPriority)
                    return lhsUiMapper
                            .SortPriority
                            .CompareTo(
                                    rhsUiMapper
                                            .SortPriority);

                return ((int)lhs.ConstructibleSection)
                        .CompareTo(
                                (int)rhs.ConstructibleSection);
            }
        }

        /// <summary>
        /// Display mode for construction lists: Item is the slider's start state and List its end
        /// state. The chosen value is persisted through the settings service.
        /// </summary>
        [CanGenerateUIMapper]
        public enum ViewingMode {
            Item,
            List
        }
    }
}
