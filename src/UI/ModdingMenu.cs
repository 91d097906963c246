/*
 * Drives a menu where the player chooses which runtime modules to load and in what order, then
 * reloads the runtime with that list. The nested Selection struct mirrors the runtime's module
 * database as a list of ModuleInfo entries. Each entry has a LoadingIndex that is -1 when
 * unselected, or else its place in the pending load order, and per-type counts are kept in step by
 * AddModule, InsertModuleAt and RemoveModule. The IModdingMenu members SetSelected and MoveTo edit
 * that selection and call Dirtyfy, while Refresh recomputes listing, failures, the apply button
 * and the fold layout from it. OnBeginShow builds the selection from the live runtime
 * configuration and OnBeginHide clears it, so each showing starts fresh. Applying writes the
 * selection into a configuration array, putting the "project mercury" module in front when no
 * Standalone is selected, and asks the runtime configuration service to reload.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ModdingMenu : CommunityMenu, IModdingMenu
	{
		/// <summary>
		/// Name of the base module. It is kept out of the editable selection and is only added back
		/// in front of the configuration when applying without a Standalone.
		/// </summary>
		public static readonly StaticString ProjectMercuryModule = new StaticString("project mercury");

		/// <summary>
		/// Shared by every instance and cleared before each use in RefreshApplyButton, so it must
		/// not be held across calls.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Explicit interface member that forwards to the menu's own Dirtyfy.
		/// </summary>
		void IModdingMenu.Dirtyfy()
		{
			Dirtyfy();
		}

		[CanGenerateUIMapper(Prefix = "ModdingMenu")]
		public enum Tabs
		{
			Mods,
			Compilations,

			[ExcludeFromUIMapperGeneration]
			Count
		}

		/// <summary>
		/// Working copy of the load order being edited, where LoadingIndex values of selected
		/// entries are meant to run densely from 0 to NumberOfSelectedModules - 1. The counters are
		/// plain fields that only the methods below keep consistent, so edit LoadingIndex through
		/// them rather than directly.
		/// </summary>
		public struct Selection
		{
			public PerformanceList<ModuleInfo> AllModuleInfos;

			/// <summary>
			/// Indexed by casting a RuntimeModuleType to int, so both arrays are sized to the
			/// number of enum values.
			/// </summary>
			public int[] NumberOfModulesPerType;

			public int NumberOfSelectedModules;

			public int[] NumberOfSelectedModulesPerType;

			/// <summary>
			/// Builds the selection from the module database and the runtime's current
			/// configuration, where each module's LoadingIndex is its slot in that configuration.
			/// Entries are appended without clearing AllModuleInfos first, so Clear must run in
			/// between (OnBeginHide does this) or entries would be duplicated.
			/// </summary>
			public void Initialize(IRuntimeService runtimeService)
			{
				// Arrays are allocated once and reused. Later calls only zero them.
				if (this.NumberOfModulesPerType == null || this.NumberOfSelectedModulesPerType == null)
				{
					int length = Enum.GetValues(typeof(RuntimeModuleType)).Length;
					this.NumberOfModulesPerType = new int[length];
					this.NumberOfSelectedModulesPerType = new int[length];
				}
				Array.Clear(this.NumberOfModulesPerType, 0, this.NumberOfModulesPerType.Length);
				Array.Clear(this.NumberOfSelectedModulesPerType, 0, this.NumberOfSelectedModulesPerType.Length);
				RuntimeModuleConfiguration[] configuration = runtimeService.Runtime.Configuration;
				ReadOnlyDictionary<StaticString, RuntimeModuleInfo> runtimeModuleDatabase = runtimeService.GetRuntimeModuleDatabase();
				int mercuryModuleSlot = -1;
				foreach (KeyValuePair<StaticString, RuntimeModuleInfo> databaseEntry in runtimeModuleDatabase)
				{
					RuntimeModuleInfo runtimeModuleInfo = databaseEntry.Value;
					StaticString name = runtimeModuleInfo.Name;
					// Linear search of the configuration, leaving -1 when the module is not
					// configured, which means unselected.
					int configurationIndex = -1;
					for (int i = 0; i < configuration.Length; i++)
					{
						if (configuration[i].ModuleName == name)
						{
							configurationIndex = i;
							break;
						}
					}
					// The base module is not listed and not counted. Only its configuration slot
					// is remembered for the shift below.
					if (name == ProjectMercuryModule)
					{
						mercuryModuleSlot = configurationIndex;
						continue;
					}
					RuntimeModuleType runtimeModuleType = runtimeModuleInfo.RuntimeModule.RuntimeModuleType;
					this.NumberOfModulesPerType[(int)runtimeModuleType]++;
					if (configurationIndex >= 0)
					{
						this.NumberOfSelectedModulesPerType[(int)runtimeModuleType]++;
					}
					this.AllModuleInfos.Add(new ModuleInfo(runtimeModuleInfo, configurationIndex));
				}
				// Starts from the full configuration length, which still includes the base
				// module's slot if it is present.
				this.NumberOfSelectedModules = configuration.Length;
				// Takes the base module out of the order. For example, configuration [project
				// mercury, A, B] first gives A=1, B=2 and a count of 3, then every selected index
				// drops by one to A=0, B=1 with a count of 2.
				if (mercuryModuleSlot >= 0)
				{
					for (int j = 0; j < this.AllModuleInfos.Count; j++)
					{
						ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[j];
						if (moduleInfo.LoadingIndex >= 0)
						{
							moduleInfo.LoadingIndex--;
						}
					}
					this.NumberOfSelectedModules--;
				}
			}

			/// <summary>
			/// Re-syncs with a database that may have changed while the menu is open. Entries whose
			/// module disappeared are dropped, and new modules are appended unselected. Selected
			/// counts are only adjusted through RemoveModule, while available counts are rebuilt
			/// from scratch.
			/// </summary>
			public void RefreshModuleInfo(IRuntimeService runtimeService)
			{
				ReadOnlyDictionary<StaticString, RuntimeModuleInfo> runtimeModuleDatabase = runtimeService.GetRuntimeModuleDatabase();
				// Walks backwards so RemoveAt does not shift entries that have not been visited
				// yet.
				for (int moduleIndex = this.AllModuleInfos.Count - 1; moduleIndex >= 0; moduleIndex--)
				{
					ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[moduleIndex];
					RuntimeModuleInfo runtimeModuleInfo = null;
					if (!runtimeModuleDatabase.TryGetValue(moduleInfo.RuntimeModuleInfo.Name, out runtimeModuleInfo))
					{
						// A selected module is deselected first so the loading indices of the
						// remaining modules close the gap before the entry itself is removed.
						if (moduleInfo.LoadingIndex >= 0)
						{
							this.RemoveModule(moduleIndex);
						}
						this.AllModuleInfos.RemoveAt(moduleIndex);
					}
				}
				Array.Clear(this.NumberOfModulesPerType, 0, this.NumberOfModulesPerType.Length);
				foreach (KeyValuePair<StaticString, RuntimeModuleInfo> databaseEntry in runtimeModuleDatabase)
				{
					if (!(databaseEntry.Key == ProjectMercuryModule))
					{
						this.NumberOfModulesPerType[(int)databaseEntry.Value.RuntimeModule.RuntimeModuleType]++;
						// Linear lookup per database entry, so only names not already listed are
						// added, with LoadingIndex -1.
						if (this.IndexOfModuleInfo(databaseEntry.Key) < 0)
						{
							this.AllModuleInfos.Add(new ModuleInfo(databaseEntry.Value, -1));
						}
					}
				}
			}

			public void Clear()
			{
				// Leaves the counter arrays allocated so the next Initialize can reuse them.
				this.AllModuleInfos.ClearArray();
				this.NumberOfSelectedModules = 0;
				Array.Clear(this.NumberOfModulesPerType, 0, this.NumberOfModulesPerType.Length);
				Array.Clear(this.NumberOfSelectedModulesPerType, 0, this.NumberOfSelectedModulesPerType.Length);
			}

			public int GetNumberOfSelectedModules(RuntimeModuleType moduleType)
			{
				return this.NumberOfSelectedModulesPerType[(int)moduleType];
			}

			public int GetNumberOfModules(RuntimeModuleType moduleType)
			{
				return this.NumberOfModulesPerType[(int)moduleType];
			}

			/// <summary>
			/// Returns -1 when nothing is selected. Otherwise it returns the highest LoadingIndex,
			/// which equals NumberOfSelectedModules - 1 when the order has no gaps.
			/// </summary>
			public int ComputeMaxLoadingIndex()
			{
				int maxLoadingIndex = -1;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					maxLoadingIndex = Mathf.Max(maxLoadingIndex, this.AllModuleInfos.Data[i].LoadingIndex);
				}
				return maxLoadingIndex;
			}

			/// <summary>
			/// Returns the position in AllModuleInfos (not the loading index), or -1 when the name
			/// is not listed.
			/// </summary>
			public int IndexOfModuleInfo(StaticString moduleInfoName)
			{
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					if (this.AllModuleInfos.Data[i].RuntimeModuleInfo.Name == moduleInfoName)
					{
						return i;
					}
				}
				return -1;
			}

			/// <summary>
			/// Among selected modules of the given type, returns the list position of the one
			/// loaded earliest, or -1 when none of that type is selected.
			/// </summary>
			public int IndexOfFirstSelectedModule(RuntimeModuleType moduleType)
			{
				int lowestLoadingIndex = int.MaxValue;
				int result = -1;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[i];
					if (moduleInfo.LoadingIndex >= 0 && moduleInfo.RuntimeModuleType == moduleType && lowestLoadingIndex > moduleInfo.LoadingIndex)
					{
						lowestLoadingIndex = moduleInfo.LoadingIndex;
						result = i;
					}
				}
				return result;
			}

			/// <summary>
			/// Appends the module to the end of the load order. With 3 modules selected, it gets
			/// LoadingIndex 3 and the count becomes 4. It expects the module to be unselected,
			/// otherwise the counts would be inflated.
			/// </summary>
			public void AddModule(int moduleIndex)
			{
				ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[moduleIndex];
				this.NumberOfSelectedModulesPerType[(int)moduleInfo.RuntimeModuleType]++;
				moduleInfo.LoadingIndex = this.NumberOfSelectedModules++;
			}

			/// <summary>
			/// Opens a slot at loadingIndex by moving every other selected module at or after it
			/// back by one. For example, inserting at 1 into A=0, B=1, C=2 gives A=0, new=1, B=2,
			/// C=3. Unselected entries (-1) are untouched because loadingIndex is not negative.
			/// </summary>
			public void InsertModuleAt(int moduleIndex, int loadingIndex)
			{
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[i];
					if (i == moduleIndex)
					{
						moduleInfo.LoadingIndex = loadingIndex;
						this.NumberOfSelectedModulesPerType[(int)moduleInfo.RuntimeModuleType]++;
					}
					else if (moduleInfo.LoadingIndex >= loadingIndex)
					{
						moduleInfo.LoadingIndex++;
					}
				}
				this.NumberOfSelectedModules++;
			}

			/// <summary>
			/// Deselects the module and moves every later module forward by one to close the gap.
			/// For example, removing B=1 from A=0, B=1, C=2 leaves A=0, C=1. It expects the module
			/// to be selected.
			/// </summary>
			public void RemoveModule(int moduleIndex)
			{
				ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[moduleIndex];
				int loadingIndex = moduleInfo.LoadingIndex;
				moduleInfo.LoadingIndex = -1;
				this.NumberOfSelectedModulesPerType[(int)moduleInfo.RuntimeModuleType]--;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo otherModuleInfo = ref this.AllModuleInfos.Data[i];
					if (i != moduleIndex && otherModuleInfo.LoadingIndex > loadingIndex)
					{
						otherModuleInfo.LoadingIndex--;
					}
				}
				this.NumberOfSelectedModules--;
			}

			/// <summary>
			/// Writes each selected module's name at its loading index offset by startingIndex. The
			/// array must hold at least startingIndex + NumberOfSelectedModules slots, and slots
			/// below startingIndex are left for the caller.
			/// </summary>
			public void FillConfigurations(RuntimeModuleConfiguration[] configuration, int startingIndex)
			{
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo moduleInfo = ref this.AllModuleInfos.Data[i];
					int loadingIndex = moduleInfo.LoadingIndex;
					if (loadingIndex >= 0)
					{
						configuration[loadingIndex + startingIndex] = new RuntimeModuleConfiguration(moduleInfo.RuntimeModuleInfo.Name.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Per-module row state shared by reference with the list views through
		/// IModdingMenu.GetModuleInfo.
		/// </summary>
		public struct ModuleInfo
		{
			public RuntimeModuleInfo RuntimeModuleInfo;

			/// <summary>
			/// Tags come from a ';'-separated string and stay null when the module has no tags.
			/// </summary>
			public string[] RuntimeModuleTags;

			public int LoadingIndex;

			/// <summary>
			/// Recomputed on each Refresh by ComputeFailures.
			/// </summary>
			public UIModdingFailureFlags Failures;

			/// <summary>
			/// Recomputed on each Refresh from the current filter. It starts true so the row is
			/// visible before the first refresh.
			/// </summary>
			public bool IsListed;

			public RuntimeModuleType RuntimeModuleType => this.RuntimeModuleInfo.RuntimeModule.RuntimeModuleType;

			public ModuleInfo(RuntimeModuleInfo runtimeModuleInfo, int loadingIndex)
			{
				this.RuntimeModuleInfo = runtimeModuleInfo;
				this.RuntimeModuleTags = runtimeModuleInfo.RuntimeModule.Tags?.Split(';');
				this.LoadingIndex = loadingIndex;
				this.Failures = UIModdingFailureFlags.None;
				this.IsListed = true;
			}
		}

		public enum FilterModes
		{
			All,
			Standalones,
			Conversions,
			Extensions
		}

		/// <summary>
		/// Used as bit flags. SelectedModsFolded is 1 and AllModsFolded is 2, so AllFolded (3) is
		/// both set together and AllExpanded (0) is neither.
		/// </summary>
		private enum FoldingState
		{
			AllExpanded,
			SelectedModsFolded,
			AllModsFolded,
			AllFolded
		}

		[NonSerialized]
		private FoldingState currentFoldingState;

		[Header("Tabs")]
		[SerializeField]
		private UITransform tabGroup;

		[SerializeField]
		private ModdingMenu_Tab tabSample;

		/// <summary>
		/// One tab per Tabs value except Count, with the array index equal to the enum value.
		/// </summary>
		private ModdingMenu_Tab[] allTabsPerTab;

		[SerializeField]
		private UIDropList filterDroplist;

		/// <summary>
		/// Mirrors Enum.GetValues order, so a drop list index maps straight to a FilterModes value.
		/// </summary>
		private FilterModes[] filterDroplistEntries = null;

		private FilterModes currentFilter;

		[Header("ModIO")]
		[SerializeField]
		private UITransform modIoButtonsGroup;

		[SerializeField]
		private UIButton connectToModIoButton;

		[SerializeField]
		private UIButton disconnectFromModIoButton;

		[SerializeField]
		private UIButton browseModIoButton;

		[SerializeField]
		[Tooltip("Optional")]
		private ModIOPanel modIoPanel;

		/// <summary>
		/// Makes the automatic login panel appear at most once while this menu instance lives,
		/// however often it is shown.
		/// </summary>
		[NonSerialized]
		private bool hasModIoPanelBeenShown;

		[Header("Layout")]
		[SerializeField]
		private UITable1D modsContentGroup;

		[SerializeField]
		private UITransform selectedModsGroup;

		[SerializeField]
		private UIToggle selectedModsToggle;

		[SerializeField]
		private UITransform allModsGroup;

		[SerializeField]
		private UIToggle allModsToggle;

		[Header("Selected Mods")]
		[SerializeField]
		private UILabel selectedModsTitle;

		[SerializeField]
		private UIButton applySelectedModsButton;

		[SerializeField]
		private UITooltip applySelectedModsTooltip;

		[SerializeField]
		private ModdingMenu_SelectedModsList selectedModsList;

		[Header("All Mods")]
		[SerializeField]
		private UILabel allModsTitle;

		[SerializeField]
		private ModdingMenu_AllModsList allModsList;

		/// <summary>
		/// Count serves as the "no tab chosen yet" value until OnBeginShow calls SetCurrentTab.
		/// </summary>
		private Tabs currentTab = Tabs.Count;

		[SerializeField]
		private FuzzyFloatAnimator selectedModsHeightAnimator = new FuzzyFloatAnimator();

		[SerializeField]
		private FuzzyFloatAnimator allModsHeightAnimator = new FuzzyFloatAnimator();

		private Selection currentSelection;

		private IRuntimeService runtimeService;

		/// <summary>
		/// Built on first need and reused on later showings.
		/// </summary>
		private MessageModalWindow.Message? warningMessage;

		/// <summary>
		/// Sets or clears one fold bit while keeping the other. For example, AllModsFolded with
		/// SelectedModsFolded added gives AllFolded.
		/// </summary>
		private void UpdateFoldedFlag(FoldingState state, bool add)
		{
			FoldingState newState = (add ? (currentFoldingState | state) : (currentFoldingState & ~state));
			SetFoldingState(newState);
		}

		private void SetFoldingState(FoldingState state)
		{
			currentFoldingState = state;
			// Pushes the flags back into both toggles so they match when the state is set from
			// code, as OnBeginShow does.
			allModsToggle.State = (currentFoldingState & FoldingState.AllModsFolded) != 0;
			selectedModsToggle.State = (currentFoldingState & FoldingState.SelectedModsFolded) != 0;
			RefreshLayout(instant: false);
		}

		/// <summary>
		/// Splits the content group's height between the two sections and animates each toward its
		/// target. The lists' Y positions act as the height a folded section keeps.
		/// </summary>
		private void RefreshLayout(bool instant)
		{
			float selectedModsHeight = 0f;
			float allModsHeight = 0f;
			float selectedModsY = selectedModsList.UITransform.Y;
			float allModsY = allModsList.UITransform.Y;
			// Space left after one spacing between the sections and a margin on each side.
			float availableHeight = modsContentGroup.UITransform.Height - modsContentGroup.Spacing - 2f * modsContentGroup.Margin;
			switch (currentFoldingState)
			{
			case FoldingState.AllExpanded:
				// Selected mods get room for ComputeContentHeight(2) plus their header offset, and
				// all mods take whatever height is left.
				selectedModsHeight = selectedModsList.ComputeContentHeight(2) + selectedModsY;
				allModsHeight = availableHeight - selectedModsHeight;
				break;
			case FoldingState.SelectedModsFolded:
				selectedModsHeight = selectedModsY;
				allModsHeight = availableHeight - selectedModsHeight;
				break;
			case FoldingState.AllModsFolded:
				allModsHeight = allModsY;
				// Selected mods grow to fit their whole content, but no less than
				// ComputeContentHeight(2) and no more than the space the folded all-mods section
				// leaves.
				selectedModsHeight = Mathf.Min(Mathf.Max(selectedModsList.ComputeTotalContentHeight(), selectedModsList.ComputeContentHeight(2)), availableHeight - allModsHeight) + selectedModsY;
				break;
			case FoldingState.AllFolded:
				selectedModsHeight = selectedModsY;
				allModsHeight = allModsY;
				break;
			}
			selectedModsHeightAnimator.AnimateTo(selectedModsHeight, instant);
			allModsHeightAnimator.AnimateTo(allModsHeight, instant);
		}

		/// <summary>
		/// The base menu gets the event first. The ModIO panel only sees it while it is shown and
		/// the base did not consume it.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			if (modIoPanel != null && modIoPanel.Shown && modIoPanel.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			return false;
		}

		int IModdingMenu.IndexOfModuleInfo(StaticString moduleName)
		{
			return currentSelection.IndexOfModuleInfo(moduleName);
		}

		/// <summary>
		/// Returns a reference into the list's backing array. It is only valid until the list is
		/// next added to or removed from.
		/// </summary>
		ref ModuleInfo IModdingMenu.GetModuleInfo(int index)
		{
			return ref currentSelection.AllModuleInfos.Data[index];
		}

		/// <summary>
		/// Selecting enforces at most one Standalone at loading index 0 and one Conversion right
		/// after it, while Extensions go to the end. The name must be listed, since a -1 index is
		/// used directly.
		/// </summary>
		void IModdingMenu.SetSelected(StaticString moduleName, bool selected)
		{
			int moduleIndex = currentSelection.IndexOfModuleInfo(moduleName);
			ref ModuleInfo moduleInfo = ref currentSelection.AllModuleInfos.Data[moduleIndex];
			RuntimeModuleType runtimeModuleType = moduleInfo.RuntimeModuleType;
			if (selected)
			{
				switch (runtimeModuleType)
				{
				case RuntimeModuleType.Standalone:
				{
					// A Standalone already selected is swapped out. The newcomer takes its loading
					// index, and the per-type and total counts are left unchanged because one
					// module of the type goes out as one comes in.
					int replacedModuleIndex = currentSelection.IndexOfFirstSelectedModule(runtimeModuleType);
					if (replacedModuleIndex >= 0)
					{
						ref ModuleInfo replacedModuleInfo = ref currentSelection.AllModuleInfos.Data[replacedModuleIndex];
						moduleInfo.LoadingIndex = replacedModuleInfo.LoadingIndex;
						replacedModuleInfo.LoadingIndex = -1;
					}
					else
					{
						// With no Standalone selected, the new one is inserted at the front and
						// pushes everything else back by one.
						currentSelection.InsertModuleAt(moduleIndex, 0);
					}
					break;
				}
				case RuntimeModuleType.Conversion:
				{
					int replacedModuleIndex = currentSelection.IndexOfFirstSelectedModule(runtimeModuleType);
					if (replacedModuleIndex >= 0)
					{
						ref ModuleInfo replacedModuleInfo = ref currentSelection.AllModuleInfos.Data[replacedModuleIndex];
						moduleInfo.LoadingIndex = replacedModuleInfo.LoadingIndex;
						replacedModuleInfo.LoadingIndex = -1;
						break;
					}
					// A new Conversion goes right after a selected Standalone, or to the front
					// otherwise. With Standalone S=0 and Extension E=1, a Conversion C gives S=0,
					// C=1, E=2.
					int loadingIndex = ((currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone) > 0) ? 1 : 0);
					currentSelection.InsertModuleAt(moduleIndex, loadingIndex);
					break;
				}
				case RuntimeModuleType.Extension:
					currentSelection.AddModule(moduleIndex);
					break;
				}
			}
			else
			{
				currentSelection.RemoveModule(moduleIndex);
			}
			Dirtyfy();
		}

		/// <summary>
		/// The module is taken out first, so loadingIndex counts positions in the order without it.
		/// For example, moving A from A=0, B=1, C=2 to 2 gives B=0, C=1, A=2.
		/// </summary>
		void IModdingMenu.MoveTo(StaticString moduleName, int loadingIndex)
		{
			int moduleIndex = currentSelection.IndexOfModuleInfo(moduleName);
			currentSelection.RemoveModule(moduleIndex);
			currentSelection.InsertModuleAt(moduleIndex, loadingIndex);
			Dirtyfy();
		}

		/// <summary>
		/// Binds tabs, the optional ModIO panel and the filter drop list, then waits for the
		/// runtime service. OnBeginShow relies on runtimeService being set by then.
		/// </summary>
		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			BindTabs();
			// The second tab (Compilations) is bound but kept hidden.
			allTabsPerTab[1].UITransform.VisibleSelf = false;
			connectToModIoButton.UITransform.VisibleSelf = modIoPanel != null;
			if (modIoPanel != null)
			{
				yield return modIoPanel.PostLoad(this);
			}
			filterDroplistEntries = (FilterModes[])Enum.GetValues(typeof(FilterModes));
			filterDroplist.Bind(filterDroplistEntries);
			// Subscribed before the initial SelectIndex, so selecting All here goes through the
			// normal handler.
			filterDroplist.SelectionChange += FilterDroplist_SelectionChange;
			currentFilter = FilterModes.All;
			filterDroplist.SelectIndex((int)currentFilter, instant: false, autoValidate: true);
			allModsList.PostLoad(this);
			selectedModsList.PostLoad(this);
			yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
			{
				runtimeService = service;
			});
		}

		/// <summary>
		/// Tears down in roughly the reverse order of PostLoad, with base.PreUnload last.
		/// </summary>
		internal override void PreUnload()
		{
			runtimeService = null;
			selectedModsList.PreUnload();
			allModsList.PreUnload();
			filterDroplist.SelectionChange -= FilterDroplist_SelectionChange;
			filterDroplist.Unbind();
			filterDroplistEntries = null;
			modIoPanel?.PreUnload();
			UnbindTabs();
			base.PreUnload();
		}

		/// <summary>
		/// Child controls are loaded before base.Load, and events are hooked after it. Unload
		/// removes the same handlers.
		/// </summary>
		protected override void Load()
		{
			applySelectedModsButton.LoadIfNecessary();
			connectToModIoButton.LoadIfNecessary();
			disconnectFromModIoButton.LoadIfNecessary();
			selectedModsToggle.LoadIfNecessary();
			allModsToggle.LoadIfNecessary();
			modsContentGroup.LoadIfNecessary();
			filterDroplist.LoadIfNecessary();
			base.Load();
			filterDroplist.Configure(BindFilterDroplistItem, UnbindFilterDroplistItem);
			// The animators read and write the section heights through these getters and setters,
			// so RefreshLayout only sets targets.
			selectedModsHeightAnimator.Load(() => selectedModsGroup.Height, delegate(float h)
			{
				selectedModsGroup.Height = h;
			});
			allModsHeightAnimator.Load(() => allModsGroup.Height, delegate(float h)
			{
				allModsGroup.Height = h;
			});
			applySelectedModsButton.LeftClick += ApplySelectedModsButton_LeftClick;
			connectToModIoButton.LeftClick += ConnectToModIoButton_LeftClick;
			disconnectFromModIoButton.LeftClick += DisconnectFromModIoButton_LeftClick;
			browseModIoButton.LeftClick += BrowseModIo_LeftClick;
			selectedModsToggle.Switch += SelectedModsToggle_Switch;
			allModsToggle.Switch += AllModsToggle_Switch;
			modsContentGroup.UITransform.PositionOrSizeChange += ModsContentGroup_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			applySelectedModsButton.LeftClick -= ApplySelectedModsButton_LeftClick;
			connectToModIoButton.LeftClick -= ConnectToModIoButton_LeftClick;
			disconnectFromModIoButton.LeftClick -= DisconnectFromModIoButton_LeftClick;
			browseModIoButton.LeftClick -= BrowseModIo_LeftClick;
			selectedModsToggle.Switch -= SelectedModsToggle_Switch;
			allModsToggle.Switch -= AllModsToggle_Switch;
			modsContentGroup.UITransform.PositionOrSizeChange -= ModsContentGroup_PositionOrSizeChange;
			selectedModsHeightAnimator.Unload();
			allModsHeightAnimator.Unload();
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The warning is shown on every opening until its acknowledge button stores the
			// registry flag.
			if (!Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.ModdingWarningAcknowledged, false))
			{
				if (!warningMessage.HasValue)
				{
					warningMessage = new MessageModalWindow.Message
					{
						Title = "%ConfirmEnterModsTitle",
						Description = "%ConfirmEnterMods",
						Buttons = new MessageBoxButton.Data[1]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Acknowledge, delegate
							{
								Cyrotor.Framework.Application.Registry.SetValue(Registers.ModdingWarningAcknowledged, true);
								return true;
							})
						}
					};
				}
				MessageModalWindow.ShowMessage(warningMessage.Value);
			}
			// The selection is rebuilt from the runtime's current configuration on every showing,
			// after OnBeginHide cleared the previous one.
			currentSelection.Initialize(runtimeService);
			SetCurrentTab(Tabs.Mods);
			RefreshModIoButtons();
			// Offers login once if the user is not logged in and the optional panel exists.
			if (!ModIOUtility.IsUserLoggedIn && modIoPanel != null && !hasModIoPanelBeenShown)
			{
				modIoPanel.SetInitializationMethod(ModIOPanel.InitializationMethod.Login);
				modIoPanel.Show();
				hasModIoPanelBeenShown = true;
			}
			SetFoldingState(FoldingState.AllExpanded);
			SetFilterMode(FilterModes.All);
		}

		/// <summary>
		/// Lists are cleared before the selection whose data they display, and the panel is hidden
		/// with the menu.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			allModsList.Clear();
			selectedModsList.Clear();
			currentSelection.Clear();
			modIoPanel?.Hide(instant);
			base.OnBeginHide(instant);
		}

		/// <summary>
		/// ModIO buttons are re-evaluated every frame, so logging in or out elsewhere shows up
		/// without a refresh.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			RefreshModIoButtons();
			selectedModsHeightAnimator.SpecificUpdate();
			allModsHeightAnimator.SpecificUpdate();
			selectedModsList.SpecificUpdate();
		}

		/// <summary>
		/// RefreshModuleInfo runs before the apply button and the lists so they see the re-synced
		/// entries and fresh IsListed and Failures values. The layout snaps instantly because list
		/// content may have changed size.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			RefreshTabs();
			RefreshModuleInfo();
			RefreshApplyButton();
			selectedModsList.Refresh(ref currentSelection);
			allModsList.Refresh(ref currentSelection);
			RefreshLayout(instant: true);
		}

		/// <summary>
		/// Reserves one child per tab from the sample. Any extra children found under the group are
		/// hidden and made non-interactive rather than destroyed.
		/// </summary>
		private void BindTabs()
		{
			// Matches Tabs.Count, and Tab index values map one to one onto tab positions.
			int tabCount = 2;
			allTabsPerTab = new ModdingMenu_Tab[tabCount];
			tabGroup.ReserveChildren(tabCount, tabSample.transform, "Item");
			ModdingMenu_Tab[] childTabs = tabGroup.GetComponentsInChildren<ModdingMenu_Tab>();
			int tabIndex = 0;
			while (tabIndex < tabCount)
			{
				ModdingMenu_Tab tab = childTabs[tabIndex];
				Tabs tabs = (Tabs)tabIndex;
				tab.Bind(tabs);
				tab.SwitchOn += Tab_SwitchOn;
				tab.UITransform.VisibleSelf = true;
				allTabsPerTab[tabIndex] = tab;
				tabIndex++;
			}
			for (int length = childTabs.Length; tabIndex < length; tabIndex++)
			{
				ModdingMenu_Tab unusedTab = childTabs[tabIndex];
				unusedTab.UITransform.InteractiveSelf = false;
				unusedTab.UITransform.VisibleSelf = false;
			}
			RefreshTabs();
		}

		private void UnbindTabs()
		{
			int tabCount = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < tabCount; i++)
			{
				ModdingMenu_Tab tab = allTabsPerTab[i];
				tab.UITransform.VisibleSelf = false;
				tab.UITransform.InteractiveSelf = false;
				tab.SwitchOn -= Tab_SwitchOn;
				tab.Unbind();
			}
			allTabsPerTab = null;
		}

		/// <summary>
		/// Filter entries take their texts from the module-type UI mappers, and All uses its own
		/// localization keys. Anything unmapped shows error text.
		/// </summary>
		private void BindFilterDroplistItem(UITransform item, object entry)
		{
			DropListItemText dropListItem = item.GetComponent<DropListItemText>();
			FilterModes filterModes = (FilterModes)entry;
			string titleText = null;
			string descriptionText = null;
			UIMapper filterUIMapper = null;
			switch (filterModes)
			{
			case FilterModes.Standalones:
				filterUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Standalone);
				break;
			case FilterModes.Conversions:
				filterUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Conversion);
				break;
			case FilterModes.Extensions:
				filterUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Extension);
				break;
			}
			if (filterUIMapper != null)
			{
				titleText = filterUIMapper.Title;
				descriptionText = filterUIMapper.Description;
			}
			else if (filterModes == FilterModes.All)
			{
				titleText = "%ModdingMenu_FilterType_AllTitle";
				descriptionText = "%ModdingMenu_FilterType_AllDescription";
			}
			else
			{
				titleText = Utils.TextUtils.ErrorText(filterModes.ToString());
				descriptionText = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			dropListItem.Label.Text = titleText;
			if (dropListItem.Tooltip != null)
			{
				dropListItem.Tooltip.Message = descriptionText;
			}
		}

		private void UnbindFilterDroplistItem(UITransform item)
		{
			DropListItemText dropListItem = item.GetComponent<DropListItemText>();
			dropListItem.Label.Text = string.Empty;
			if (dropListItem.Tooltip != null)
			{
				dropListItem.Tooltip.Message = string.Empty;
			}
		}

		/// <summary>
		/// The button is enabled only when the selection differs from the running configuration.
		/// The tooltip is the localized description followed by any failure texts.
		/// </summary>
		private void RefreshApplyButton()
		{
			UIModdingFailureFlags failureFlags = UIModdingFailureFlags.None;
			if (!AnyConfigurationChange())
			{
				failureFlags |= UIModdingFailureFlags.NoConfigurationChange;
			}
			applySelectedModsButton.UITransform.InteractiveSelf = failureFlags == UIModdingFailureFlags.None;
			stringBuilder.Clear();
			Utils.TextUtils.StartLocalize("%ModdingMenu_ApplyDescription").Translate(stringBuilder, null);
			FailureUtils.GenerateFailures(failureFlags).Translate(stringBuilder, true);
			applySelectedModsTooltip.Message = stringBuilder.ToString();
		}

		/// <summary>
		/// Compares the selection with the running configuration, skipping a leading base module.
		/// For example, running [project mercury, A] against a selection with A=0 and count 1 gives
		/// no change, while selecting B as well (count 2) is a change.
		/// </summary>
		private bool AnyConfigurationChange()
		{
			RuntimeModuleConfiguration[] configuration = runtimeService.Runtime.Configuration;
			int configurationCount = configuration?.Length ?? 0;
			int baseModuleOffset = ((configurationCount > 0 && configuration[0].ModuleName == ProjectMercuryModule) ? 1 : 0);
			if (currentSelection.NumberOfSelectedModules != configurationCount - baseModuleOffset)
			{
				return true;
			}
			for (int i = baseModuleOffset; i < configurationCount; i++)
			{
				RuntimeModuleConfiguration runtimeModuleConfiguration = configuration[i];
				int moduleIndex = currentSelection.IndexOfModuleInfo(runtimeModuleConfiguration.ModuleName);
				// A configured module that is no longer listed, or one at a different position,
				// also counts as a change.
				if (moduleIndex < 0 || currentSelection.AllModuleInfos.Data[moduleIndex].LoadingIndex != i - baseModuleOffset)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The login, logout and browse buttons are mutually arranged by login state, and browsing
		/// also requires the panel to report a browser.
		/// </summary>
		private void RefreshModIoButtons()
		{
			bool hasModIoPanel = modIoPanel != null;
			modIoButtonsGroup.VisibleSelf = hasModIoPanel;
			if (hasModIoPanel)
			{
				bool isUserLoggedIn = ModIOUtility.IsUserLoggedIn;
				connectToModIoButton.UITransform.VisibleSelf = !isUserLoggedIn;
				disconnectFromModIoButton.UITransform.VisibleSelf = isUserLoggedIn;
				browseModIoButton.UITransform.VisibleSelf = (modIoPanel?.IsModIOBrowserAvailable ?? false) && isUserLoggedIn;
			}
		}

		private void RefreshTabs()
		{
			int tabCount = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < tabCount; i++)
			{
				allTabsPerTab[i].Refresh();
			}
		}

		/// <summary>
		/// Only the matching tab is switched on, and an out-of-range value such as Count leaves all
		/// of them off.
		/// </summary>
		private void SetCurrentTab(Tabs tab)
		{
			currentTab = tab;
			int selectedTabIndex = (int)tab;
			int tabCount = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < tabCount; i++)
			{
				allTabsPerTab[i].State = i == selectedTabIndex;
			}
			Dirtyfy();
		}

		/// <summary>
		/// Keeps the drop list showing the filter when it is set from code, as OnBeginShow does.
		/// </summary>
		private void SetFilterMode(FilterModes value)
		{
			int filterIndex = Array.IndexOf(filterDroplistEntries, value);
			currentFilter = value;
			filterDroplist.SelectIndex(filterIndex, instant: false, autoValidate: true);
			Dirtyfy();
		}

		/// <summary>
		/// Re-syncs with the database, then updates filter visibility and conflict flags on every
		/// entry.
		/// </summary>
		private void RefreshModuleInfo()
		{
			currentSelection.RefreshModuleInfo(runtimeService);
			for (int moduleIndex = 0; moduleIndex < currentSelection.AllModuleInfos.Count; moduleIndex++)
			{
				ref ModuleInfo moduleInfo = ref currentSelection.AllModuleInfos.Data[moduleIndex];
				moduleInfo.IsListed = IsListed(ref moduleInfo);
				moduleInfo.Failures = ComputeFailures(ref moduleInfo);
			}
		}

		/// <summary>
		/// Only unselected Standalones and Conversions can conflict, and only when one of the same
		/// type is already selected. Selected modules and Extensions get None.
		/// </summary>
		private UIModdingFailureFlags ComputeFailures(ref ModuleInfo moduleInfo)
		{
			UIModdingFailureFlags result = UIModdingFailureFlags.None;
			if (moduleInfo.LoadingIndex < 0)
			{
				RuntimeModuleType runtimeModuleType = moduleInfo.RuntimeModuleType;
				if (runtimeModuleType == RuntimeModuleType.Standalone)
				{
					if (currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone) <= 0)
					{
						return result;
					}
					return UIModdingFailureFlags.ConflictWithSelectedStandalone;
				}
				if (runtimeModuleType != RuntimeModuleType.Conversion)
				{
					return result;
				}
				if (currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Conversion) > 0)
				{
					result = UIModdingFailureFlags.ConflictWithSelectedConversion;
				}
			}
			return result;
		}

		/// <summary>
		/// All lists everything. Each other filter lists only the matching module type.
		/// </summary>
		private bool IsListed(ref ModuleInfo moduleInfo)
		{
			if (currentFilter != FilterModes.All)
			{
				if (currentFilter != FilterModes.Standalones || moduleInfo.RuntimeModuleType != RuntimeModuleType.Standalone)
				{
					if (currentFilter != FilterModes.Conversions || moduleInfo.RuntimeModuleType != RuntimeModuleType.Conversion)
					{
						return currentFilter == FilterModes.Extensions && moduleInfo.RuntimeModuleType == RuntimeModuleType.Extension;
					}
					return true;
				}
				return true;
			}
			return true;
		}

		private void Tab_SwitchOn(Tabs tab)
		{
			SetCurrentTab(tab);
		}

		/// <summary>
		/// Builds the configuration from the selection. When no Standalone is selected, one extra
		/// slot 0 is reserved for the base module and the rest shift by one.
		/// </summary>
		private void ApplySelectedModsButton_LeftClick(IUIButton source)
		{
			int configurationCount = currentSelection.NumberOfSelectedModules;
			int baseModuleSlotCount = 0;
			// For example, with Extensions E1=0 and E2=1 only, the result is [project mercury, E1,
			// E2]. With Standalone S=0 and E=1, it is [S, E] and no base module is added.
			if (currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone) == 0)
			{
				configurationCount++;
				baseModuleSlotCount++;
			}
			RuntimeModuleConfiguration[] configurations = new RuntimeModuleConfiguration[configurationCount];
			currentSelection.FillConfigurations(configurations, baseModuleSlotCount);
			if (baseModuleSlotCount > 0)
			{
				configurations[0] = new RuntimeModuleConfiguration(ProjectMercuryModule.ToString());
			}
			RuntimeStateConfigurationParameter parameter = new RuntimeStateConfigurationParameter(configurations);
			// The reload is left entirely to the runtime configuration service, and nothing here
			// waits for it.
			Services.GetService<IRuntimeConfigurationService>().ReloadRuntime(parameter);
		}

		/// <summary>
		/// Checks the rules the editing methods keep. Loading indices must be dense from 0, there
		/// can be at most one Standalone and it must be at 0, and there can be at most one
		/// Conversion, placed right after the Standalone if any.
		/// </summary>
		private bool CheckSelectionValidity()
		{
			int maxLoadingIndex = currentSelection.ComputeMaxLoadingIndex();
			if (currentSelection.ComputeMaxLoadingIndex() != currentSelection.NumberOfSelectedModules - 1)
			{
				Diagnostics.LogError($"There may be gap in the Configuration array (max loading index={maxLoadingIndex}/number of selected modules={currentSelection.NumberOfSelectedModules}");
				return false;
			}
			int standaloneCount = currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone);
			if (standaloneCount > 1)
			{
				Diagnostics.LogError($"Expected one or less Standalone module (current={standaloneCount}");
				return false;
			}
			if (standaloneCount == 1)
			{
				int standaloneIndex = currentSelection.IndexOfFirstSelectedModule(RuntimeModuleType.Standalone);
				int standaloneLoadingIndex = currentSelection.AllModuleInfos.Data[standaloneIndex].LoadingIndex;
				if (standaloneLoadingIndex != 0)
				{
					Diagnostics.LogError($"Standalone module must be at index 0 (current={standaloneLoadingIndex}");
					return false;
				}
			}
			int conversionCount = currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Conversion);
			if (conversionCount > 1)
			{
				Diagnostics.LogError($"Expected one or less Conversion module (current={conversionCount}");
				return false;
			}
			if (conversionCount == 1)
			{
				int conversionIndex = currentSelection.IndexOfFirstSelectedModule(RuntimeModuleType.Conversion);
				int conversionLoadingIndex = currentSelection.AllModuleInfos.Data[conversionIndex].LoadingIndex;
				// standaloneCount is 0 or 1 here, so it is also the index the Conversion must
				// occupy.
				if (conversionLoadingIndex != standaloneCount)
				{
					Diagnostics.LogError($"Conversion module must be at index 1 if there's a Standalone module, else 0 (current={conversionLoadingIndex}");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only size changes matter, because the split depends on the group's height and not its
		/// position.
		/// </summary>
		private void ModsContentGroup_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				RefreshLayout(instant: true);
			}
		}

		private void ConnectToModIoButton_LeftClick(IUIButton source)
		{
			modIoPanel.SetInitializationMethod(ModIOPanel.InitializationMethod.Login);
			modIoPanel.Show();
		}

		private void DisconnectFromModIoButton_LeftClick(IUIButton source)
		{
			ModIOUtility.LogoutUser();
		}

		private void BrowseModIo_LeftClick(IUIButton source)
		{
			modIoPanel.SetInitializationMethod(ModIOPanel.InitializationMethod.Browser);
			modIoPanel.Show();
		}

		/// <summary>
		/// A toggle that is on means its section is folded.
		/// </summary>
		private void SelectedModsToggle_Switch(IUIToggle source, bool value)
		{
			UpdateFoldedFlag(FoldingState.SelectedModsFolded, value);
		}

		private void AllModsToggle_Switch(IUIToggle source, bool value)
		{
			UpdateFoldedFlag(FoldingState.AllModsFolded, value);
		}

		/// <summary>
		/// The index maps into filterDroplistEntries, which matches the order the drop list was
		/// bound with.
		/// </summary>
		private void FilterDroplist_SelectionChange(IUIDropList source, int selectedIndex)
		{
			SetFilterMode(filterDroplistEntries[selectedIndex]);
		}
	}
}
