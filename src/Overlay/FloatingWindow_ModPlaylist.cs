/*
 * Provides a window for choosing which runtime modules (mods) are enabled, validating that choice,
 * and reloading the runtime with it; it also shows or hides a separately instantiated mod browser.
 * Awake destroys the window on platforms not listed, or when no browser resource path is set;
 * otherwise it creates the browser and hides it. On each Layout event the draw method fetches any
 * missing services and, when needed, rebuilds a module list sorted by module type. That list's
 * toggles are pre-checked from the runtime's current configuration. runtimeModuleInfos and
 * enabledRuntimeModuleInfos are parallel arrays indexed together. After Apply,
 * isWaitingRuntimeToReload blocks the rebuild until the runtime raises RuntimeChange.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.UI;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_ModPlaylist : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		/// <summary>
		/// Resources path of the browser prefab; Awake destroys this window when it is null or
		/// empty.
		/// </summary>
		[SerializeField]
		private string modBrowserResourcesPath;

		/// <summary>
		/// Awake destroys this window when the current platform is not in this array.
		/// </summary>
		[SerializeField]
		private RuntimePlatform[] compatiblePlatforms;

		/// <summary>
		/// The instantiated browser, marked DontDestroyOnLoad so it survives scene loads; it stays
		/// null if the prefab fails to load.
		/// </summary>
		[NonSerialized]
		private GameObject modBrowser;

		/// <summary>
		/// Cached, sorted module list; null means FetchRuntimeModuleDatabaseIFN rebuilds it on the
		/// next Layout event.
		/// </summary>
		[NonSerialized]
		private RuntimeModuleInfo[] runtimeModuleInfos;


		/// <summary>
		/// Toggle state per module, at the same index as runtimeModuleInfos and recreated with it.
		/// </summary>
		[NonSerialized]
		private bool[] enabledRuntimeModuleInfos;

		/// <summary>
		/// Null or empty means the current selection is valid; otherwise the text is shown under
		/// the list and Apply is disabled.
		/// </summary>
		[NonSerialized]
		private string runtimeConfigurationMessage;

		/// <summary>
		/// Set by Apply and cleared by the RuntimeChange handler; while true, the module list is
		/// not rebuilt.
		/// </summary>
		[NonSerialized]
		private bool isWaitingRuntimeToReload;


		[NonSerialized]
		private IRuntimeService runtimeService;

		[NonSerialized]
		private IRuntimeConfigurationService runtimeConfigurationService;

		[NonSerialized]
		private IUIService uiService;


		private bool ModBrowserIsOpen
		{
			get
			{
				// Unity's bool conversion is false for a destroyed object as well as for null.
				if (modBrowser && modBrowser.activeSelf)
				{
					return true;
				}
				return false;
			}
		}

		private bool RuntimeConfigurationIsValid
		{
			get
			{
				return string.IsNullOrEmpty(runtimeConfigurationMessage);
			}
		}

		private bool RuntimeServiceIsAvailable
		{
			get
			{
				// Chained so that each member is read only after the ones before it proved
				// non-null and loaded.
				if (runtimeService != null && runtimeService.Status == RuntimeManagerStatus.Initialized && runtimeService.Runtime != null && runtimeService.Runtime.HasBeenLoaded && !runtimeService.Runtime.HasBeenUnloaded && runtimeService.Runtime.FiniteStateMachine != null && runtimeService.Runtime.FiniteStateMachine.CurrentState != null)
				{
					return true;
				}
				return false;
			}
		}

		private bool RuntimeStateIsOutGame
		{
			get
			{
				// IsAssignableFrom also accepts states derived from RuntimeState_OutGame.
				if (RuntimeServiceIsAvailable && typeof(Cyrotor.Mercury.Runtime.RuntimeState_OutGame).IsAssignableFrom(runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType()))
				{
					return true;
				}
				return false;
			}
		}

		private bool RuntimeConfigurationServiceIsAvailable
		{
			get
			{
				return runtimeConfigurationService != null;
			}
		}

		private bool UIServiceIsAvailable
		{
			get
			{
				return uiService != null;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			RuntimePlatform runtimePlatform = UnityEngine.Application.platform;

			// Array.IndexOf returns -1 when the platform is absent.
			if (Array.IndexOf(compatiblePlatforms, runtimePlatform) <= -1)
			{
				UnityEngine.Object.Destroy(gameObject);
				return;
			}
			if (string.IsNullOrEmpty(modBrowserResourcesPath))
			{
				Diagnostics.LogError("Missing Mod Browser Resources path!");
				UnityEngine.Object.Destroy(gameObject);
				return;
			}

			// The browser is instantiated at startup and hidden here; it is
			// toggled later from ToggleModBrowser.
			LoadModBrowserIFN();
			SetModBrowserActive(false);
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			// Fetching only during Layout, which comes before Repaint, keeps the controls drawn by
			// both events of a frame the same.
			if (Event.current.type == EventType.Layout)
			{
				FetchRuntimeServiceIFN();
				FetchRuntimeConfigurationServiceIFN();
				FetchRuntimeModuleDatabaseIFN();
				FetchUIServiceIFN();
			}

			using (new GUILayout.VerticalScope("Widget.ClientArea"))
			{
				// Only the first missing requirement gets a label; all of them are rechecked
				// below.
				if (!RuntimeServiceIsAvailable)
				{
					GUILayout.Label("Waiting for runtime service...");
				}
				else if (!RuntimeStateIsOutGame)
				{
					GUILayout.Label("Waiting for valid runtime state outgame (main menu)...");
				}
				else if (!RuntimeConfigurationServiceIsAvailable)
				{
					GUILayout.Label("Waiting for runtime configuration service...");
				}
				else if (!UIServiceIsAvailable)
				{
					GUILayout.Label("Waiting for ui service...");
				}

				bool requiredServicesAreAvailable = RuntimeServiceIsAvailable && RuntimeStateIsOutGame && RuntimeConfigurationServiceIsAvailable && UIServiceIsAvailable;

				// The list and buttons are disabled while requirements are missing or the browser
				// is open. The browser button's inner scope depends only on
				// requiredServicesAreAvailable, not on ModBrowserIsOpen.
				using (new GUIDisabledScope(!requiredServicesAreAvailable || ModBrowserIsOpen))
				{
					OnRuntimeModuleInfosGUI();

					using (new GUIEnabledScope(requiredServicesAreAvailable))
					{
						if (GUILayout.Button(ModBrowserIsOpen ? "Close Mod Browser" : "Open Mod Browser"))
						{
							ToggleModBrowser();
							// Clears the cache and reloads the module database, so the next Layout
							// rebuilds the list with any modules the browser added.
							RefreshRuntimeModuleDatabase();
						}
					}

					using (new GUIDisabledScope(!RuntimeConfigurationIsValid))
					{
						if (GUILayout.Button("Apply"))
						{
							ApplyRuntimeConfiguration();
						}
					}
				}
			}
		}

		private void OnRuntimeModuleInfosGUI()
		{
			GUILayout.Label("Available Mods");

			if (runtimeModuleInfos != null)
			{
				// Validation runs only on events where a toggle actually changed, not on every GUI
				// event.
				using (GUIChangedScope gUIChangedScope = new GUIChangedScope())
				{
					for (int i = 0; i < runtimeModuleInfos.Length; i++)
					{
						using (new GUILayout.HorizontalScope())
						{
							RuntimeModuleInfo runtimeModuleInfo = runtimeModuleInfos[i];
							// Each toggle writes its new state back into the parallel array at the
							// same index.
							enabledRuntimeModuleInfos[i] = GUILayout.Toggle(enabledRuntimeModuleInfos[i], runtimeModuleInfo.Name.ToString());
							GUILayout.FlexibleSpace();
							GUILayout.Label(runtimeModuleInfo.RuntimeModule.RuntimeModuleType.ToString());
						}
					}

					if (gUIChangedScope.Changed)
					{
						CheckRuntimeConfiguration();
					}
				}

				if (!RuntimeConfigurationIsValid)
				{
					GUILayout.Label(runtimeConfigurationMessage);
				}
			}
			else
			{
				GUILayout.Label("No mod(s) available at the moment...");
			}
		}

		/// <summary>
		/// Only the module array is cleared; the toggle array is replaced whenever the list is
		/// rebuilt.
		/// </summary>
		private void ClearLocalCache()
		{
			runtimeModuleInfos = null;
		}

		private void RefreshRuntimeModuleDatabase()
		{
			ClearLocalCache();

			if (!RuntimeServiceIsAvailable)
			{
				return;
			}

			runtimeService.ReloadRuntimeModuleDatabase();
		}

		private void ApplyRuntimeConfiguration()
		{
			if (!RuntimeServiceIsAvailable)
			{
				return;
			}

			if (!RuntimeConfigurationServiceIsAvailable)
			{
				return;
			}

			if (!RuntimeConfigurationIsValid)
			{
				return;
			}

			// Set before the reload so the cache, cleared below, is not rebuilt from the old
			// runtime.
			isWaitingRuntimeToReload = true;

			// Subscribing before ReloadRuntime means a RuntimeChange raised during that call is
			// still handled.
			runtimeService.RuntimeChange += RuntimeService_RuntimeChange;

			RuntimeStateConfigurationParameter runtimeStateConfigurationParameter = GenerateRuntimeStateConfigurationParameter();
			runtimeConfigurationService.ReloadRuntime(runtimeStateConfigurationParameter);

			ClearLocalCache();
		}

		/// <summary>
		/// Unsubscribes itself, so each Apply handles a single runtime change.
		/// </summary>
		private void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
		{
			isWaitingRuntimeToReload = false;
			runtimeService.RuntimeChange -= RuntimeService_RuntimeChange;
		}

		/// <summary>
		/// Builds one configuration entry per checked module, by name, in the list's sorted order.
		/// </summary>
		private RuntimeStateConfigurationParameter GenerateRuntimeStateConfigurationParameter()
		{
			List<RuntimeModuleConfiguration> runtimeModuleConfigurationList = new List<RuntimeModuleConfiguration>(runtimeModuleInfos.Length);
			
			for (int i = 0; i < this.runtimeModuleInfos.Length; i++)
			{
				if (this.enabledRuntimeModuleInfos[i])
				{
					RuntimeModuleConfiguration moduleConfiguration = new RuntimeModuleConfiguration(this.runtimeModuleInfos[i].Name.ToString());
					runtimeModuleConfigurationList.Add(moduleConfiguration);
				}
			}


			return new RuntimeStateConfigurationParameter(runtimeModuleConfigurationList.ToArray());
		}

		/// <summary>
		/// The browser and the game UI are kept opposite: opening the browser (isActive false)
		/// hides the UI, and closing it shows the UI again.
		/// </summary>
		private void ToggleModBrowser()
		{
			LoadModBrowserIFN();

			if (modBrowser)
			{
				bool isActive = modBrowser.activeSelf;
				SetModBrowserActive(!isActive);
				SetUIServiceActive(isActive);
			}
		}

		/// <summary>
		/// Loads and instantiates the browser only when no live instance exists; a missing prefab
		/// is logged and leaves the field null.
		/// </summary>
		private void LoadModBrowserIFN()
		{
			if (!modBrowser)
			{
				GameObject modBrowserPrefab = Resources.Load<GameObject>(modBrowserResourcesPath);
				if (!modBrowserPrefab)
				{
					Diagnostics.LogError("Missing Mod Browser Prefab at path " + modBrowserResourcesPath + "!");
					return;
				}
				modBrowser = UnityEngine.Object.Instantiate(modBrowserPrefab);
				UnityEngine.Object.DontDestroyOnLoad(modBrowser);
			}
		}

		private void SetModBrowserActive(bool isActive)
		{
			LoadModBrowserIFN();
			if (modBrowser)
			{
				modBrowser.SetActive(isActive);
			}
		}

		private void FetchRuntimeServiceIFN()
		{
			if (runtimeService == null)
			{
				runtimeService = Services.GetService<IRuntimeService>();
			}
		}

		private void FetchRuntimeConfigurationServiceIFN()
		{
			if (runtimeConfigurationService == null)
			{
				runtimeConfigurationService = Services.GetService<IRuntimeConfigurationService>();
			}
		}

		private void FetchUIServiceIFN()
		{
			if (uiService == null)
			{
				uiService = Services.GetService<IUIService>();
			}
		}

		private void SetUIServiceActive(bool isActive)
		{
			if (UIServiceIsAvailable)
			{
				uiService.IsUiVisible = isActive;
			}
		}

		/// <summary>
		/// Rebuilds the list only when no cache exists, the runtime is available and out of game,
		/// and no reload is pending.
		/// </summary>
		private void FetchRuntimeModuleDatabaseIFN()
		{
			if (runtimeModuleInfos != null)
			{
				return;
			}
			if (!RuntimeServiceIsAvailable)
			{
				return;
			}
			if (!RuntimeStateIsOutGame)
			{
				return;
			}
			
			if (isWaitingRuntimeToReload)
			{
				return;
			}
			
			
			List<RuntimeModuleInfo> sortedRuntimeModuleInfos = new List<RuntimeModuleInfo>(runtimeService.GetRuntimeModuleDatabase().Values);
			// List.Sort is not stable, so modules of the same type may appear in any order.
			sortedRuntimeModuleInfos.Sort(CompareRuntimeModuleInfoByType);
			runtimeModuleInfos = sortedRuntimeModuleInfos.ToArray();
			
			enabledRuntimeModuleInfos = new bool[runtimeModuleInfos.Length];
			RuntimeModuleConfiguration[] configuration = runtimeService.Runtime.Configuration;
			// Checks each module whose name matches an entry of the current configuration;
			// unmatched names are ignored. For example, configuration [A, C] with sorted modules
			// [B, A] gives toggles [false, true].
			for (int i = 0; i < configuration.Length; i++)
			{
				RuntimeModuleConfiguration currentRuntimeModelConfig = configuration[i];
				int index = sortedRuntimeModuleInfos.FindIndex((RuntimeModuleInfo runtimeModuleInfo) => runtimeModuleInfo.Name == currentRuntimeModelConfig.ModuleName);
				if (index > -1)
				{
					enabledRuntimeModuleInfos[index] = true;
				}
			}
			CheckRuntimeConfiguration();
		}

		/// <summary>
		/// Null entries sort after non-null ones; two nulls compare equal.
		/// </summary>
		private int CompareRuntimeModuleInfoByType(RuntimeModuleInfo leftRuntimeModuleInfo, RuntimeModuleInfo rightRuntimeModuleInfo)
		{
			if (leftRuntimeModuleInfo == null)
			{
				if (rightRuntimeModuleInfo != null)
				{
					return 1;
				}
				return 0;
			}
			if (rightRuntimeModuleInfo == null)
			{
				if (leftRuntimeModuleInfo != null)
				{
					return -1;
				}
				return 0;
			}
			return leftRuntimeModuleInfo.RuntimeModule.RuntimeModuleType.CompareTo(rightRuntimeModuleInfo.RuntimeModule.RuntimeModuleType);
		}

		/// <summary>
		/// Builds the same selection as GenerateRuntimeStateConfigurationParameter. An empty
		/// selection gets its own message; otherwise the static check writes its message through
		/// the out parameter.
		/// </summary>
		private void CheckRuntimeConfiguration()
		{
			List<RuntimeModuleConfiguration> runtimeModuleConfigurationList = new List<RuntimeModuleConfiguration>(runtimeModuleInfos.Length);
			for (int i = 0; i < this.runtimeModuleInfos.Length; i++)
			{
				if (this.enabledRuntimeModuleInfos[i])
				{
					RuntimeModuleConfiguration moduleConfiguration = new RuntimeModuleConfiguration(this.runtimeModuleInfos[i].Name.ToString());
					runtimeModuleConfigurationList.Add(moduleConfiguration);
				}
			}

			if (runtimeModuleConfigurationList.Count == 0)
			{
				runtimeConfigurationMessage = "Please select at least one " + RuntimeModuleType.Overlay.ToString() + " mod.";
				return;
			}

			Cyrotor.Framework.Runtime.Runtime.CheckRuntimeConfiguration(runtimeModuleConfigurationList.ToArray(), out runtimeConfigurationMessage);
		}
	}
}
