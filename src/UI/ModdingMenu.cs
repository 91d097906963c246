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
		public static readonly StaticString ProjectMercuryModule = new StaticString("project mercury");

		private static StringBuilder stringBuilder = new StringBuilder();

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

		public struct Selection
		{
			public PerformanceList<ModuleInfo> AllModuleInfos;

			public int[] NumberOfModulesPerType;

			public int NumberOfSelectedModules;

			public int[] NumberOfSelectedModulesPerType;

			/// <summary>
			/// Builds the selection from the running configuration. AllModuleInfos is appended to
			/// and not cleared here, so Clear must run between two calls.
			/// </summary>
			public void Initialize(IRuntimeService runtimeService)
			{
				if (this.NumberOfModulesPerType == null || this.NumberOfSelectedModulesPerType == null)
				{
					// The per-type arrays are indexed by casting RuntimeModuleType to int, so they
					// are sized to the enum's value count. They are allocated once and cleared on
					// every later call.
					int length = Enum.GetValues(typeof(RuntimeModuleType)).Length;
					this.NumberOfModulesPerType = new int[length];
					this.NumberOfSelectedModulesPerType = new int[length];
				}
				Array.Clear(this.NumberOfModulesPerType, 0, this.NumberOfModulesPerType.Length);
				Array.Clear(this.NumberOfSelectedModulesPerType, 0, this.NumberOfSelectedModulesPerType.Length);
				RuntimeModuleConfiguration[] configuration = runtimeService.Runtime.Configuration;
				ReadOnlyDictionary<StaticString, RuntimeModuleInfo> runtimeModuleDatabase = runtimeService.GetRuntimeModuleDatabase();
				int num = -1;
				foreach (KeyValuePair<StaticString, RuntimeModuleInfo> item in runtimeModuleDatabase)
				{
					RuntimeModuleInfo value = item.Value;
					StaticString name = value.Name;
					int num2 = -1;
					for (int i = 0; i < configuration.Length; i++)
					{
						if (configuration[i].ModuleName == name)
						{
							num2 = i;
							break;
						}
					}
					// The base module is tracked only by its slot in the configuration. It is
					// never listed, counted per type or made selectable.
					if (name == ProjectMercuryModule)
					{
						num = num2;
						continue;
					}
					RuntimeModuleType runtimeModuleType = value.RuntimeModule.RuntimeModuleType;
					this.NumberOfModulesPerType[(int)runtimeModuleType]++;
					if (num2 >= 0)
					{
						this.NumberOfSelectedModulesPerType[(int)runtimeModuleType]++;
					}
					this.AllModuleInfos.Add(new ModuleInfo(value, num2));
				}
				// Counts every configuration entry, including the base module, which the
				// adjustment below takes back out.
				this.NumberOfSelectedModules = configuration.Length;
				// When the base module is in the runtime configuration, its slot is dropped so
				// that user-selected modules are numbered from 0. For example, with configuration
				// [project mercury, A, B], A and B go from loading indices 1 and 2 to 0 and 1, and
				// the count goes from 3 to 2. This assumes the base module comes first in the
				// configuration.
				if (num >= 0)
				{
					for (int j = 0; j < this.AllModuleInfos.Count; j++)
					{
						ref ModuleInfo reference = ref this.AllModuleInfos.Data[j];
						if (reference.LoadingIndex >= 0)
						{
							reference.LoadingIndex--;
						}
					}
					this.NumberOfSelectedModules--;
				}
			}

			/// <summary>
			/// Reconciles the list with the current module database. Modules that have disappeared
			/// are deselected first, so the remaining loading indices close the gap, and then they
			/// are removed. Modules that are new are added unselected.
			/// </summary>
			public void RefreshModuleInfo(IRuntimeService runtimeService)
			{
				ReadOnlyDictionary<StaticString, RuntimeModuleInfo> runtimeModuleDatabase = runtimeService.GetRuntimeModuleDatabase();
				// Iterates backwards so that RemoveAt does not shift entries that have not been
				// visited yet.
				for (int num = this.AllModuleInfos.Count - 1; num >= 0; num--)
				{
					ref ModuleInfo reference = ref this.AllModuleInfos.Data[num];
					RuntimeModuleInfo value = null;
					if (!runtimeModuleDatabase.TryGetValue(reference.RuntimeModuleInfo.Name, out value))
					{
						if (reference.LoadingIndex >= 0)
						{
							this.RemoveModule(num);
						}
						this.AllModuleInfos.RemoveAt(num);
					}
				}
				// Only the per-type totals are rebuilt here. The per-type selected counts stay
				// correct because RemoveModule has already decremented them.
				Array.Clear(this.NumberOfModulesPerType, 0, this.NumberOfModulesPerType.Length);
				foreach (KeyValuePair<StaticString, RuntimeModuleInfo> item in runtimeModuleDatabase)
				{
					if (!(item.Key == ProjectMercuryModule))
					{
						this.NumberOfModulesPerType[(int)item.Value.RuntimeModule.RuntimeModuleType]++;
						if (this.IndexOfModuleInfo(item.Key) < 0)
						{
							this.AllModuleInfos.Add(new ModuleInfo(item.Value, -1));
						}
					}
				}
			}

			public void Clear()
			{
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

			public int ComputeMaxLoadingIndex()
			{
				int num = -1;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					num = Mathf.Max(num, this.AllModuleInfos.Data[i].LoadingIndex);
				}
				return num;
			}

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
			/// Returns the list index (not the loading index) of the selected module of this type
			/// that has the lowest loading index, or -1 if none of this type is selected.
			/// </summary>
			public int IndexOfFirstSelectedModule(RuntimeModuleType moduleType)
			{
				int num = int.MaxValue;
				int result = -1;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo reference = ref this.AllModuleInfos.Data[i];
					if (reference.LoadingIndex >= 0 && reference.RuntimeModuleType == moduleType && num > reference.LoadingIndex)
					{
						num = reference.LoadingIndex;
						result = i;
					}
				}
				return result;
			}

			/// <summary>
			/// Appends the module at the end of the load order. For example, with 3 selected
			/// modules, it gets loading index 3 and the count becomes 4.
			/// </summary>
			public void AddModule(int moduleIndex)
			{
				ref ModuleInfo reference = ref this.AllModuleInfos.Data[moduleIndex];
				this.NumberOfSelectedModulesPerType[(int)reference.RuntimeModuleType]++;
				reference.LoadingIndex = this.NumberOfSelectedModules++;
			}

			/// <summary>
			/// Puts the module at loadingIndex and shifts every module at or after that index back
			/// by one. For example, inserting at 0 into [A:0, B:1] gives [new:0, A:1, B:2]. The
			/// module is expected to be unselected beforehand, otherwise it would be counted twice.
			/// </summary>
			public void InsertModuleAt(int moduleIndex, int loadingIndex)
			{
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo reference = ref this.AllModuleInfos.Data[i];
					if (i == moduleIndex)
					{
						reference.LoadingIndex = loadingIndex;
						this.NumberOfSelectedModulesPerType[(int)reference.RuntimeModuleType]++;
					}
					else if (reference.LoadingIndex >= loadingIndex)
					{
						reference.LoadingIndex++;
					}
				}
				this.NumberOfSelectedModules++;
			}

			/// <summary>
			/// Deselects the module and moves every later module forward by one, so loading indices
			/// stay contiguous from 0. The module is expected to be selected, otherwise the counts
			/// would go down for a module that was never added.
			/// </summary>
			public void RemoveModule(int moduleIndex)
			{
				ref ModuleInfo reference = ref this.AllModuleInfos.Data[moduleIndex];
				int loadingIndex = reference.LoadingIndex;
				reference.LoadingIndex = -1;
				this.NumberOfSelectedModulesPerType[(int)reference.RuntimeModuleType]--;
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo reference2 = ref this.AllModuleInfos.Data[i];
					if (i != moduleIndex && reference2.LoadingIndex > loadingIndex)
					{
						reference2.LoadingIndex--;
					}
				}
				this.NumberOfSelectedModules--;
			}

			/// <summary>
			/// Writes each selected module at its loading index plus startingIndex. The array must
			/// hold at least NumberOfSelectedModules + startingIndex slots, and startingIndex
			/// leaves room for the base module at slot 0.
			/// </summary>
			public void FillConfigurations(RuntimeModuleConfiguration[] configuration, int startingIndex)
			{
				for (int i = 0; i < this.AllModuleInfos.Count; i++)
				{
					ref ModuleInfo reference = ref this.AllModuleInfos.Data[i];
					int loadingIndex = reference.LoadingIndex;
					if (loadingIndex >= 0)
					{
						configuration[loadingIndex + startingIndex] = new RuntimeModuleConfiguration(reference.RuntimeModuleInfo.Name.ToString());
					}
				}
			}
		}

		public struct ModuleInfo
		{
			public RuntimeModuleInfo RuntimeModuleInfo;

			public string[] RuntimeModuleTags;

			public int LoadingIndex;

			public UIModdingFailureFlags Failures;

			public bool IsListed;

			public RuntimeModuleType RuntimeModuleType => this.RuntimeModuleInfo.RuntimeModule.RuntimeModuleType;

			/// <summary>
			/// Tags is a ';'-separated string. When it is null, RuntimeModuleTags is null rather
			/// than empty.
			/// </summary>
			public ModuleInfo(RuntimeModuleInfo runtimeModuleInfo, int loadingIndex)
			{
				this.RuntimeModuleInfo = runtimeModuleInfo;
				this.RuntimeModuleTags = runtimeModuleInfo.RuntimeModule.Tags?.Split(';');
				// A LoadingIndex of -1 means the module is not selected. Values of 0 or more give
				// its position in the load order.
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
		/// These states are bit flags: AllFolded equals SelectedModsFolded | AllModsFolded. They
		/// are combined and masked with bitwise operators, so the values must not be renumbered.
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

		private ModdingMenu_Tab[] allTabsPerTab;

		[SerializeField]
		private UIDropList filterDroplist;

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

		private Tabs currentTab = Tabs.Count;

		[SerializeField]
		private FuzzyFloatAnimator selectedModsHeightAnimator = new FuzzyFloatAnimator();

		[SerializeField]
		private FuzzyFloatAnimator allModsHeightAnimator = new FuzzyFloatAnimator();

		private Selection currentSelection;

		private IRuntimeService runtimeService;

		private MessageModalWindow.Message? warningMessage;

		private void UpdateFoldedFlag(FoldingState state, bool add)
		{
			FoldingState state2 = (add ? (currentFoldingState | state) : (currentFoldingState & ~state));
			SetFoldingState(state2);
		}

		private void SetFoldingState(FoldingState state)
		{
			currentFoldingState = state;
			allModsToggle.State = (currentFoldingState & FoldingState.AllModsFolded) != 0;
			selectedModsToggle.State = (currentFoldingState & FoldingState.SelectedModsFolded) != 0;
			RefreshLayout(instant: false);
		}

		private void RefreshLayout(bool instant)
		{
			float num = 0f;
			float num2 = 0f;
			float y = selectedModsList.UITransform.Y;
			float y2 = allModsList.UITransform.Y;
			// The space available for both groups: the container height, minus the gap between
			// them and the margins above and below.
			float num3 = modsContentGroup.UITransform.Height - modsContentGroup.Spacing - 2f * modsContentGroup.Margin;
			switch (currentFoldingState)
			{
			case FoldingState.AllExpanded:
				// The selected group shows two rows of content plus its header offset y, and the
				// all-mods group gets the rest.
				num = selectedModsList.ComputeContentHeight(2) + y;
				num2 = num3 - num;
				break;
			case FoldingState.SelectedModsFolded:
				num = y;
				num2 = num3 - num;
				break;
			case FoldingState.AllModsFolded:
				num2 = y2;
				// The selected group grows to fit all of its content, but is never smaller than
				// two rows and never larger than the space left after the folded all-mods header.
				num = Mathf.Min(Mathf.Max(selectedModsList.ComputeTotalContentHeight(), selectedModsList.ComputeContentHeight(2)), num3 - num2) + y;
				break;
			case FoldingState.AllFolded:
				num = y;
				num2 = y2;
				break;
			}
			selectedModsHeightAnimator.AnimateTo(num, instant);
			allModsHeightAnimator.AnimateTo(num2, instant);
		}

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

		ref ModuleInfo IModdingMenu.GetModuleInfo(int index)
		{
			return ref currentSelection.AllModuleInfos.Data[index];
		}

		void IModdingMenu.SetSelected(StaticString moduleName, bool selected)
		{
			int num = currentSelection.IndexOfModuleInfo(moduleName);
			ref ModuleInfo reference = ref currentSelection.AllModuleInfos.Data[num];
			RuntimeModuleType runtimeModuleType = reference.RuntimeModuleType;
			if (selected)
			{
				// At most one Standalone and one Conversion can be selected. Choosing another one
				// of the same type takes over the old module's loading index, and the old module
				// is dropped. The counts stay unchanged because one module replaces another.
				switch (runtimeModuleType)
				{
				case RuntimeModuleType.Standalone:
				{
					int num2 = currentSelection.IndexOfFirstSelectedModule(runtimeModuleType);
					if (num2 >= 0)
					{
						ref ModuleInfo reference2 = ref currentSelection.AllModuleInfos.Data[num2];
						reference.LoadingIndex = reference2.LoadingIndex;
						reference2.LoadingIndex = -1;
					}
					else
					{
						// A Standalone always loads first.
						currentSelection.InsertModuleAt(num, 0);
					}
					break;
				}
				case RuntimeModuleType.Conversion:
				{
					int num3 = currentSelection.IndexOfFirstSelectedModule(runtimeModuleType);
					if (num3 >= 0)
					{
						ref ModuleInfo reference3 = ref currentSelection.AllModuleInfos.Data[num3];
						reference.LoadingIndex = reference3.LoadingIndex;
						reference3.LoadingIndex = -1;
						break;
					}
					// A Conversion loads directly after the Standalone if there is one, otherwise
					// first.
					int loadingIndex = ((currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone) > 0) ? 1 : 0);
					currentSelection.InsertModuleAt(num, loadingIndex);
					break;
				}
				case RuntimeModuleType.Extension:
					currentSelection.AddModule(num);
					break;
				}
			}
			else
			{
				currentSelection.RemoveModule(num);
			}
			Dirtyfy();
		}

		/// <summary>
		/// Moving is a remove followed by an insert. loadingIndex therefore counts positions after
		/// the module has been taken out of the order.
		/// </summary>
		void IModdingMenu.MoveTo(StaticString moduleName, int loadingIndex)
		{
			int moduleIndex = currentSelection.IndexOfModuleInfo(moduleName);
			currentSelection.RemoveModule(moduleIndex);
			currentSelection.InsertModuleAt(moduleIndex, loadingIndex);
			Dirtyfy();
		}

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			BindTabs();
			// The second tab is bound but hidden, so only the Mods tab can be reached.
			allTabsPerTab[1].UITransform.VisibleSelf = false;
			connectToModIoButton.UITransform.VisibleSelf = modIoPanel != null;
			if (modIoPanel != null)
			{
				yield return modIoPanel.PostLoad(this);
			}
			filterDroplistEntries = (FilterModes[])Enum.GetValues(typeof(FilterModes));
			filterDroplist.Bind(filterDroplistEntries);
			filterDroplist.SelectionChange += FilterDroplist_SelectionChange;
			currentFilter = FilterModes.All;
			filterDroplist.SelectIndex((int)currentFilter, instant: false, autoValidate: true);
			allModsList.PostLoad(this);
			selectedModsList.PostLoad(this);
			// runtimeService is assigned only once this wait completes. Initialize and Refresh use
			// it without a null check.
			yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
			{
				runtimeService = service;
			});
		}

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
			// The warning shows on every open until it is acknowledged. The message is built once
			// and reused.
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
			// The selection must be initialized before the tab is set and Dirtyfy is called,
			// because Refresh reads it.
			currentSelection.Initialize(runtimeService);
			SetCurrentTab(Tabs.Mods);
			RefreshModIoButtons();
			// The login panel opens by itself only once per load, and only for a user who is not
			// logged in.
			if (!ModIOUtility.IsUserLoggedIn && modIoPanel != null && !hasModIoPanelBeenShown)
			{
				modIoPanel.SetInitializationMethod(ModIOPanel.InitializationMethod.Login);
				modIoPanel.Show();
				hasModIoPanelBeenShown = true;
			}
			SetFoldingState(FoldingState.AllExpanded);
			SetFilterMode(FilterModes.All);
		}

		protected override void OnBeginHide(bool instant)
		{
			allModsList.Clear();
			selectedModsList.Clear();
			// This empties AllModuleInfos so that the next Initialize in OnBeginShow starts from
			// an empty list.
			currentSelection.Clear();
			modIoPanel?.Hide(instant);
			base.OnBeginHide(instant);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			RefreshModIoButtons();
			selectedModsHeightAnimator.SpecificUpdate();
			allModsHeightAnimator.SpecificUpdate();
			selectedModsList.SpecificUpdate();
		}

		protected override void Refresh()
		{
			base.Refresh();
			RefreshTabs();
			// Module info is refreshed before the apply button and the lists, because both read
			// the recomputed loading indices, flags and failures.
			RefreshModuleInfo();
			RefreshApplyButton();
			selectedModsList.Refresh(ref currentSelection);
			allModsList.Refresh(ref currentSelection);
			RefreshLayout(instant: true);
		}

		private void BindTabs()
		{
			// The tab count is fixed at 2 here and not taken from Tabs.Count. Extra reserved
			// children are hidden and made non-interactive.
			int num = 2;
			allTabsPerTab = new ModdingMenu_Tab[num];
			tabGroup.ReserveChildren(num, tabSample.transform, "Item");
			ModdingMenu_Tab[] componentsInChildren = tabGroup.GetComponentsInChildren<ModdingMenu_Tab>();
			int num2 = 0;
			while (num2 < num)
			{
				ModdingMenu_Tab moddingMenu_Tab = componentsInChildren[num2];
				Tabs tabs = (Tabs)num2;
				moddingMenu_Tab.Bind(tabs);
				moddingMenu_Tab.SwitchOn += Tab_SwitchOn;
				moddingMenu_Tab.UITransform.VisibleSelf = true;
				allTabsPerTab[num2] = moddingMenu_Tab;
				num2++;
			}
			for (int length = componentsInChildren.Length; num2 < length; num2++)
			{
				ModdingMenu_Tab moddingMenu_Tab2 = componentsInChildren[num2];
				moddingMenu_Tab2.UITransform.InteractiveSelf = false;
				moddingMenu_Tab2.UITransform.VisibleSelf = false;
			}
			RefreshTabs();
		}

		private void UnbindTabs()
		{
			int num = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < num; i++)
			{
				ModdingMenu_Tab moddingMenu_Tab = allTabsPerTab[i];
				moddingMenu_Tab.UITransform.VisibleSelf = false;
				moddingMenu_Tab.UITransform.InteractiveSelf = false;
				moddingMenu_Tab.SwitchOn -= Tab_SwitchOn;
				moddingMenu_Tab.Unbind();
			}
			allTabsPerTab = null;
		}

		private void BindFilterDroplistItem(UITransform item, object entry)
		{
			DropListItemText component = item.GetComponent<DropListItemText>();
			FilterModes filterModes = (FilterModes)entry;
			string text = null;
			string text2 = null;
			UIMapper uIMapper = null;
			switch (filterModes)
			{
			case FilterModes.Standalones:
				uIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Standalone);
				break;
			case FilterModes.Conversions:
				uIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Conversion);
				break;
			case FilterModes.Extensions:
				uIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(RuntimeModuleType.Extension);
				break;
			}
			if (uIMapper != null)
			{
				text = uIMapper.Title;
				text2 = uIMapper.Description;
			}
			else if (filterModes == FilterModes.All)
			{
				text = "%ModdingMenu_FilterType_AllTitle";
				text2 = "%ModdingMenu_FilterType_AllDescription";
			}
			else
			{
				// This branch is hit only by a FilterModes value that has no mapping above.
				text = Utils.TextUtils.ErrorText(filterModes.ToString());
				text2 = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			component.Label.Text = text;
			if (component.Tooltip != null)
			{
				component.Tooltip.Message = text2;
			}
		}

		private void UnbindFilterDroplistItem(UITransform item)
		{
			DropListItemText component = item.GetComponent<DropListItemText>();
			component.Label.Text = string.Empty;
			if (component.Tooltip != null)
			{
				component.Tooltip.Message = string.Empty;
			}
		}

		private void RefreshApplyButton()
		{
			UIModdingFailureFlags uIModdingFailureFlags = UIModdingFailureFlags.None;
			if (!AnyConfigurationChange())
			{
				uIModdingFailureFlags |= UIModdingFailureFlags.NoConfigurationChange;
			}
			applySelectedModsButton.UITransform.InteractiveSelf = uIModdingFailureFlags == UIModdingFailureFlags.None;
			stringBuilder.Clear();
			Utils.TextUtils.StartLocalize("%ModdingMenu_ApplyDescription").Translate(stringBuilder, null);
			FailureUtils.GenerateFailures(uIModdingFailureFlags).Translate(stringBuilder, true);
			applySelectedModsTooltip.Message = stringBuilder.ToString();
		}

		/// <summary>
		/// Compares the edited selection with the running configuration, skipping a leading base
		/// module. For example, running [project mercury, A] with only A selected at index 0 counts
		/// as no change.
		/// </summary>
		private bool AnyConfigurationChange()
		{
			RuntimeModuleConfiguration[] configuration = runtimeService.Runtime.Configuration;
			int num = configuration?.Length ?? 0;
			int num2 = ((num > 0 && configuration[0].ModuleName == ProjectMercuryModule) ? 1 : 0);
			if (currentSelection.NumberOfSelectedModules != num - num2)
			{
				return true;
			}
			for (int i = num2; i < num; i++)
			{
				RuntimeModuleConfiguration runtimeModuleConfiguration = configuration[i];
				int moduleIndex = currentSelection.IndexOfModuleInfo(runtimeModuleConfiguration.ModuleName);
				if (moduleIndex < 0 || currentSelection.AllModuleInfos.Data[moduleIndex].LoadingIndex != i - num2)
				{
					return true;
				}
			}
			return false;
		}

		private void RefreshModIoButtons()
		{
			bool flag = modIoPanel != null;
			modIoButtonsGroup.VisibleSelf = flag;
			if (flag)
			{
				bool isUserLoggedIn = ModIOUtility.IsUserLoggedIn;
				connectToModIoButton.UITransform.VisibleSelf = !isUserLoggedIn;
				disconnectFromModIoButton.UITransform.VisibleSelf = isUserLoggedIn;
				browseModIoButton.UITransform.VisibleSelf = (modIoPanel?.IsModIOBrowserAvailable ?? false) && isUserLoggedIn;
			}
		}

		private void RefreshTabs()
		{
			int num = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < num; i++)
			{
				allTabsPerTab[i].Refresh();
			}
		}

		private void SetCurrentTab(Tabs tab)
		{
			currentTab = tab;
			int num = (int)tab;
			int num2 = allTabsPerTab?.Length ?? 0;
			for (int i = 0; i < num2; i++)
			{
				allTabsPerTab[i].State = i == num;
			}
			Dirtyfy();
		}

		private void SetFilterMode(FilterModes value)
		{
			int num = Array.IndexOf(filterDroplistEntries, value);
			currentFilter = value;
			filterDroplist.SelectIndex(num, instant: false, autoValidate: true);
			Dirtyfy();
		}

		private void RefreshModuleInfo()
		{
			currentSelection.RefreshModuleInfo(runtimeService);
			for (int num = 0; num < currentSelection.AllModuleInfos.Count; num++)
			{
				ref ModuleInfo reference = ref currentSelection.AllModuleInfos.Data[num];
				reference.IsListed = IsListed(ref reference);
				reference.Failures = ComputeFailures(ref reference);
			}
		}

		/// <summary>
		/// An unselected Standalone or Conversion is flagged when another module of the same type
		/// is already selected, since selecting it would replace that module. Selected modules and
		/// Extensions never have failures.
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

		private void ApplySelectedModsButton_LeftClick(IUIButton source)
		{
			// With no Standalone selected, the base module takes slot 0 and everything else shifts
			// by one. For example, with Conversion C and Extension E, the result is [project
			// mercury, C, E].
			int num = currentSelection.NumberOfSelectedModules;
			int num2 = 0;
			if (currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone) == 0)
			{
				num++;
				num2++;
			}
			RuntimeModuleConfiguration[] array = new RuntimeModuleConfiguration[num];
			currentSelection.FillConfigurations(array, num2);
			if (num2 > 0)
			{
				array[0] = new RuntimeModuleConfiguration(ProjectMercuryModule.ToString());
			}
			RuntimeStateConfigurationParameter parameter = new RuntimeStateConfigurationParameter(array);
			// Applying reloads the whole runtime with the new configuration.
			Services.GetService<IRuntimeConfigurationService>().ReloadRuntime(parameter);
		}

		private bool CheckSelectionValidity()
		{
			// This checks that loading indices run 0..count-1 with no gaps, and that the
			// Standalone and Conversion sit at the front of the order.
			int num = currentSelection.ComputeMaxLoadingIndex();
			if (currentSelection.ComputeMaxLoadingIndex() != currentSelection.NumberOfSelectedModules - 1)
			{
				Diagnostics.LogError($"There may be gap in the Configuration array (max loading index={num}/number of selected modules={currentSelection.NumberOfSelectedModules}");
				return false;
			}
			int numberOfSelectedModules = currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Standalone);
			if (numberOfSelectedModules > 1)
			{
				Diagnostics.LogError($"Expected one or less Standalone module (current={numberOfSelectedModules}");
				return false;
			}
			if (numberOfSelectedModules == 1)
			{
				int num2 = currentSelection.IndexOfFirstSelectedModule(RuntimeModuleType.Standalone);
				int loadingIndex = currentSelection.AllModuleInfos.Data[num2].LoadingIndex;
				if (loadingIndex != 0)
				{
					Diagnostics.LogError($"Standalone module must be at index 0 (current={loadingIndex}");
					return false;
				}
			}
			int numberOfSelectedModules2 = currentSelection.GetNumberOfSelectedModules(RuntimeModuleType.Conversion);
			if (numberOfSelectedModules2 > 1)
			{
				Diagnostics.LogError($"Expected one or less Conversion module (current={numberOfSelectedModules2}");
				return false;
			}
			if (numberOfSelectedModules2 == 1)
			{
				int num3 = currentSelection.IndexOfFirstSelectedModule(RuntimeModuleType.Conversion);
				int loadingIndex2 = currentSelection.AllModuleInfos.Data[num3].LoadingIndex;
				if (loadingIndex2 != numberOfSelectedModules)
				{
					Diagnostics.LogError($"Conversion module must be at index 1 if there's a Standalone module, else 0 (current={loadingIndex2}");
					return false;
				}
			}
			return true;
		}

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

		private void SelectedModsToggle_Switch(IUIToggle source, bool value)
		{
			UpdateFoldedFlag(FoldingState.SelectedModsFolded, value);
		}

		private void AllModsToggle_Switch(IUIToggle source, bool value)
		{
			UpdateFoldedFlag(FoldingState.AllModsFolded, value);
		}

		private void FilterDroplist_SelectionChange(IUIDropList source, int selectedIndex)
		{
			SetFilterMode(filterDroplistEntries[selectedIndex]);
		}
	}
}
