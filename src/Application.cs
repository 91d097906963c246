/*
 * Runs the game's startup and shutdown as the main Unity application component. The static
 * constructor loads version data. DoStartApplication then runs a fixed sequence of coroutine
 * steps: logging, command-line parsing, registry, distribution client, managers, databases,
 * analytics and runtime reload. Meanwhile DoFork plays the startup movies in parallel, and the
 * runtime starts only once both have finished. Command-line parsing fills static fields that
 * StartAnalytics later combines with the build's accessibility to pick analytics endpoints and
 * create matching event classes by reflection. Quitting is deferred once so an exit screen can
 * show, and coroutine or runtime failures end in Quit, except for one retry with a default runtime
 * configuration.
 */
#define ENABLE_ANALYTICS
#define LOGITECH

namespace Cyrotor.Mercury
{
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.IO;
	using Cyrotor.Extensions;
	using Cyrotor.Mercury.Analytics;
	using Cyrotor.Mercury.UI;
	using System.Threading;
	using System.Globalization;
	using Cyrotor.Framework;
	using Cyrotor.Framework.DigitalDistribution;
	using Cyrotor.Framework.Runtime;
	using System.Collections;
	using Cyrotor.Framework.Storage;
	using Cyrotor.Framework.Storage.LocalDrive;
	using Cyrotor.Framework.Automation;
	using Cyrotor.Framework.Localization;
	using Cyrotor.Framework.Networking;
	using Cyrotor.Steamworks.DigitalDistribution;

	using UnityObject = UnityEngine.Object;
	using UnityResources = UnityEngine.Resources;



    /// <summary>
    /// Represents the main application component.
    /// </summary>
    public class Application : Cyrotor.Framework.Application
	{
		#region Analytics types

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are only compiled when
		/// ENABLE_ANALYTICS is defined; the #define at the top of the file keeps them. It must run
		/// after DoParseCommandLineArguments, whose static fields it reads.
		/// </summary>
		[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
		private static void StartAnalytics()
		{
			if (Application.disableAnalytics)
			{
				return;
			}

			var endPoint = Application.commandLineEndPoints;
			var filters = Application.commandLineFilters;

			Cyrotor.Diagnostics.Log(string.Format("[Analytics] CommandLine EndPoints {0}; CommandLine Filters {1}; Accessibility {2}", (int)endPoint, (int)filters, Application.Version.Accessibility.ToString()));

			// Accessibility adjusts the command-line choices. Alpha adds the Internal endpoint
			// only when some filter was forced. Beta strips Internal. Demo and Release force
			// Public and add the Full filter. Preview forces Public and leaves the filters as
			// given. Example: an Alpha build run with "--forceanalytics ai" ends with Internal
			// plus the AI and Alpha filters.
			switch (Application.Version.Accessibility)
			{
				case Accessibility.Alpha:
				{
					if (filters != ApplicationAnalyticsEventFilters.None)
					{
						endPoint |= ApplicationAnalyticsEndPoints.Internal;
					}
					filters |= ApplicationAnalyticsEventFilters.Alpha;
					break;
				}
				case Accessibility.Beta:
				{
					endPoint &= ~ApplicationAnalyticsEndPoints.Internal;
					filters |= ApplicationAnalyticsEventFilters.Beta;
					break;
				}
				case Accessibility.Demo:
				case Accessibility.Release:
				{
					endPoint = ApplicationAnalyticsEndPoints.Public;
					filters |= ApplicationAnalyticsEventFilters.Full;
					break;
				}
				case Accessibility.Preview:
				{
					endPoint = ApplicationAnalyticsEndPoints.Public;
					break;
				}
				default:
				{
					throw new ArgumentOutOfRangeException();
				}
			}

			// With no endpoint left, no session is started and no event class is created. This
			// happens, for example, on Alpha or Beta without forced options.
			if (endPoint == ApplicationAnalyticsEndPoints.None)
			{
				return;
			}

			if ((endPoint & ApplicationAnalyticsEndPoints.Internal) != 0)
			{
				Analytics_Internal.StartAnalyticsSession();
			}

			if ((endPoint & ApplicationAnalyticsEndPoints.Public) != 0)
			{
				Analytics_Public.StartAnalyticsSession();
			}

			AnalyticsHelper.Initialize();

			var type = typeof(AnalyticsEvent);

			// Scans every loaded assembly for concrete AnalyticsEvent subclasses, so any new event
			// class is picked up without being registered by hand.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var types = assembly.GetTypes();

				for (int typeIndex = 0, typeCount = types.Length; typeIndex < typeCount; typeIndex++)
				{
					var candidateType = types[typeIndex];

					if (candidateType.IsAbstract == true || type.IsAssignableFrom(candidateType) == false)
					{
						continue;
					}

					// A failure in one class (reflection, construction or Initialize) is logged,
					// and the scan moves on to the next type.
					try
					{
						var eventType = candidateType;
						var attributes = eventType.GetCustomAttributes(typeof(AnalyticsEventEndPoint), true);

						if (attributes.Length == 0)
						{
							Cyrotor.Diagnostics.LogError("Invalid event attribute. The analytics event class '" + eventType.FullName + "' does not define the attribute 'EventEndPoint'");
							continue;
						}

						var eventEndPoint = ApplicationAnalyticsEndPoints.None;
						var eventFilter = ApplicationAnalyticsEventFilters.None;

						// Several endpoint attributes on one class are merged by OR-ing their
						// ActivatedBy and EventFilters values.
						for (int p = 0; p < attributes.Length; p++)
						{
							var attributeDescription = attributes[p] as AnalyticsEventEndPoint;
							eventEndPoint |= attributeDescription.ActivatedBy;
							eventFilter |= attributeDescription.EventFilters;
						}

						// An event is kept only if one of its endpoints is active. An event with
						// no filters passes the filter check; otherwise it must share at least one
						// filter flag with the active set. Example: an event declaring Public with
						// the AI filter is skipped on Public when only Full is active.
						if ((eventEndPoint & endPoint) <= 0)
						{
							continue;
						}

						if (eventFilter != ApplicationAnalyticsEventFilters.None && (eventFilter & filters) == ApplicationAnalyticsEventFilters.None)
						{
							continue;
						}

						var instance = Activator.CreateInstance(types[typeIndex]) as AnalyticsEvent;
						if (instance == null)
						{
							Cyrotor.Diagnostics.LogError("Instanciation of analytics event class '" + eventType.FullName + "' failed.");
							continue;
						}

						instance.Initialize();
						// The instances collected here are the ones StopAnalytics later releases.
						Application.analyticsEventInstances.Add(instance);
					}
					catch (Exception exception)
					{
						Cyrotor.Diagnostics.LogException(exception);
					}
				}
			}
		}

		[System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
		private static void StopAnalytics()
		{
			// Releases every event instance before the session-end event is sent and the sessions
			// stop. The list is then cleared, so a later call finds nothing to release.
			int instanceCount = Application.analyticsEventInstances.Count;
			for (int instanceIndex = 0; instanceIndex < instanceCount; instanceIndex++)
			{
				Application.analyticsEventInstances[instanceIndex].Release();
			}
			Application.analyticsEventInstances.Clear();

			AnalyticsEvent_AnalyticSessionEnd.SendGameSessionEnd();

			Analytics_Internal.StopAnalyticsSession();
			Analytics_Public.StopAnalyticsSession();
			Analytics_AI.StopAnalyticsSession();
		}

		/// <summary>
		/// Event instances created by StartAnalytics and owned by this class until StopAnalytics.
		/// </summary>
		private static List<AnalyticsEvent> analyticsEventInstances = new List<AnalyticsEvent>();
		/// <summary>
		/// Set from the no-analytics command-line flag; when true, StartAnalytics returns at once.
		/// </summary>
		private static bool disableAnalytics = false;
		/// <summary>
		/// Endpoints and filters forced with --forceanalytics. DoParseCommandLineArguments resets
		/// them to None on each call before reading options.
		/// </summary>
		private static ApplicationAnalyticsEndPoints commandLineEndPoints = ApplicationAnalyticsEndPoints.None;
		private static ApplicationAnalyticsEventFilters commandLineFilters = ApplicationAnalyticsEventFilters.None;

		#endregion

		/// <summary>
		/// Becomes true only inside DoDelayApplicationQuit. Until then, OnApplicationQuit cancels
		/// the quit request.
		/// </summary>
		private static bool allowedToQuit = false;
		/// <summary>
		/// Holds the single delayed-quit coroutine, so repeated quit requests do not start a second
		/// one.
		/// </summary>
		private static Cyrotor.Coroutine delayedApplicationQuit = null;


		#region Constructors
		static Application()
		{
			// Version data is loaded before GetApplicationIdentifier runs, because that method
			// switches on Version.Accessibility.
			Application.Name = "Humankind";
			Application.LoadVersionFromAssemblyAttribute(Assembly.GetExecutingAssembly());
            Application.LoadMultiplayerCrossCompatibilityVersionFromAssemblyAttribute(Assembly.GetExecutingAssembly());
			Application.ApplicationIdentifier = Application.GetApplicationIdentifier();

			// Invariant culture on the main thread keeps number and date formatting in logs and
			// parsing the same on every system locale.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}
		#endregion


		#region Properties
		/// <summary>Gets the command-line arguments passed to the application.</summary>
		public static CommandLineArguments CommandLineArguments
		{
            // Null until DoParseCommandLineArguments assigns it. Most startup coroutines read it
            // afterwards, so that parse has to come first.
            get;
            private set;
        }

		/// <summary>
		/// Written by DoPlayMovies and polled by DoStartApplication, which waits for it before
		/// starting the runtime.
		/// </summary>
		[NonSerialized]
		private bool isFinishedPlayingMovies;

		/// <summary>Gets the cloud storage state.</summary>
		public static bool IsCloudRemoteStorageSupported { get; private set; } = false;

		/// <summary>
		/// Counts managers whose start finished; used with numberOfManagersStarting as the
		/// loading-screen progress.
		/// </summary>
		[NonSerialized]
		private int numberOfManagersStarted;


		/// <summary>Gets the path where the steam cloud saves have been declared.</summary>
		public static string GameSaveDirectory
		{
			get
			{
				// With the CloudRemoteStorage registry value set, saves go to a "Cloud" subfolder
				// of the base save directory; otherwise they go to the base directory itself.
				return Application.Registry.GetValue<bool>(Registers.CloudRemoteStorage, false) ? System.IO.Path.Combine(Cyrotor.Framework.Application.GameSaveDirectory, "Cloud") : Cyrotor.Framework.Application.GameSaveDirectory;
			}
		}


		/// <summary>
		/// Counts managers that began starting; it is the progress denominator.
		/// </summary>
		[NonSerialized]
		private int numberOfManagersStarting;
		/// <summary>
		/// Sum of the type counts announced by every asset bundle during the runtime reload.
		/// </summary>
		[NonSerialized]
		private int numberOfDatabaseTypesToLoadFromAssetBundles;
		/// <summary>
		/// Number of database types loaded so far; it is the progress numerator for
		/// "Runtime.ReloadRuntime".
		/// </summary>
		[NonSerialized]
		private int numberOfDatabaseTypesLoadedFromAssetBundles;

		/// <summary>Gets the application identifier.</summary>
		public static ApplicationIdentifier GetApplicationIdentifier()
		{
			// Any accessibility value outside the listed cases throws. Because this runs from the
			// static constructor, that failure surfaces when the type is first used.
			switch (Application.Version.Accessibility)
			{
				case Accessibility.Alpha: return new ApplicationIdentifier(0);
				case Accessibility.Beta: return new ApplicationIdentifier(0);
				case Accessibility.Demo:
				case Accessibility.Release: return new ApplicationIdentifier(0);
				case Accessibility.Preview: return new ApplicationIdentifier(0);

				default: throw new ArgumentOutOfRangeException("Application.Version.Accessibility", Application.Version.Accessibility, string.Empty);
			}
		}

		/// <summary>Gets the multiplayer cross-compatibility version.</summary>
		public static string MultiplayerCrossCompatibilityVersion { get; private set; }
		#endregion

		private bool IsFinishedPlayingMovies
		{
			get
			{
				return this.isFinishedPlayingMovies;
			}
			set
			{
				this.isFinishedPlayingMovies = value;
			}
		}

		#region Methods
		/// <summary>Save registry.</summary>
		public static void SaveRegistry()
		{
			// Delegates to the framework's current instance, so it requires the component to
			// exist.
			Application.Instance.SaveUserRegistry();
		}

		static string[] SplitArgs(string commandLine)
		{
			// The shell splitter returns one block of native string pointers, and argc is set to
			// their count.
			var argv = CommandLineToArgvW(commandLine, out var argc);

			if (argv == IntPtr.Zero)
			{
				// SetLastError on the import lets the parameterless Win32Exception capture the
				// native error code as the inner exception.
				throw new ArgumentException("Unable to split argument(s).", new Win32Exception());
			}

			try
			{
				var args = new string[argc];

				for (var i = 0; i < argc; ++i)
				{
					// Reads the i-th pointer from the native array, stepping by the pointer size.
					// On 64-bit, the third argument sits at offset 16.
					var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
					args[i] = Marshal.PtrToStringUni(p);
				}

				return args;
			}
			finally
			{
				// The block returned by CommandLineToArgvW is freed in finally, so it is released
				// even if copying a string throws.
				Application.LocalFree(argv);
			}
		}

		[DllImport("shell32.dll", SetLastError = true)]
		static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string commandLine, out int numberOfArgs);
		[DllImport("kernel32.dll")]
		private static extern IntPtr LocalFree(IntPtr handle);


		/// <summary>Loads the multiplayer cross-compatibility version from the specified <paramref name="assembly"/>.</summary>
		/// <param name="assembly">The assembly to scan for custom attribute.</param>
		protected static bool LoadMultiplayerCrossCompatibilityVersionFromAssemblyAttribute(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			// Returns false when no attribute is present. More than one attribute is treated as an
			// error and throws instead of picking one.
			var attributes = assembly.GetCustomAttributes(typeof(MultiplayerCrossCompatibilityVersionAttribute), true);
			if (attributes != null && attributes.Length > 0)
			{
				if (attributes.Length != 1)
				{
					throw new InvalidOperationException();
				}

				MultiplayerCrossCompatibilityVersion = (attributes[0] as MultiplayerCrossCompatibilityVersionAttribute).Hash;
				return true;
			}

			return false;
		}


		#region Coroutines

		/// <summary>Called when the component is being awaken.</summary>
		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>Called during coroutine while waiting to create the game window.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		protected virtual IEnumerator DoFork()
		{
			// Runs alongside DoStartApplication. Display settings change first, then the
			// "application" lock that DoStartApplication releases at its end is taken.
			yield return this.DoChangeDisplaySettings();

			LoadingScreen.Lock("application");

			// Movies play in their own coroutine. An exception there goes to ExceptionHandler,
			// which quits.
			UnityCoroutine.StartCoroutine(this, this.DoPlayMovies, ExceptionHandler);
		}

		/// <summary>Called during coroutine while reloading Runtime.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		protected virtual IEnumerator DoReloadRuntime()
		{
			// The "runtime-reload" lock keeps the loading screen up until the new runtime exists.
			LoadingScreen.Lock("runtime-reload");

			IRuntimeService service = null;
			// Waits until an IRuntimeService is bound and captures it through the callback.
			yield return Services.DoWaitForBindService((IRuntimeService instance) =>
			{
				service = instance;
			});

			var runtimeModuleConfigurations = new List<RuntimeModuleConfiguration>();

			// Load runtime modules asynchronously if command line is present
			if (Application.CommandLineArguments.RuntimeModuleNames != null)
			{
				// Each --modulename value becomes a module configuration using its sanitized name.
				// An empty or invalid name quits and then waits forever, so the coroutine never
				// reaches the reload.
				for (int runtimeModuleIndex = 0; runtimeModuleIndex < Application.CommandLineArguments.RuntimeModuleNames.Length; runtimeModuleIndex++)
				{
					var runtimeModuleName = Application.CommandLineArguments.RuntimeModuleNames[runtimeModuleIndex];
					if (string.IsNullOrEmpty(runtimeModuleName))
					{
						Diagnostics.LogError("The command line is missing a module name after a '--modulename' option; the application will now exit.");
						Application.Quit();
						yield return Coroutine.DoWaitForever();
					}

					if (Runtime.Runtime.CheckRuntimeModuleName(runtimeModuleName, out string canonicalName, out string moduleNameSanitized))
					{
						var runtimeModuleConfiguration = new Cyrotor.Framework.Runtime.RuntimeModuleConfiguration(moduleNameSanitized);
						runtimeModuleConfigurations.Add(runtimeModuleConfiguration);
					}
					else
					{
						Diagnostics.LogError("Invalid module name '{0}' contains invalid characters (replacement: '{1}'); the application will now exit.", runtimeModuleName, moduleNameSanitized);
						Application.Quit();
						yield return Coroutine.DoWaitForever();
					}
				}
			}

			// Removing the handler before adding it keeps a single subscription when this
			// coroutine runs more than once.
			service.RuntimeException -= RuntimeService_RuntimeException;
			service.RuntimeException += RuntimeService_RuntimeException;

			service.ReloadRuntime(runtimeModuleConfigurations.ToArray());
			// Polls once per frame until the service exposes the reloaded runtime.
			while (service.Runtime == null)
				yield return null;

			LoadingScreen.Unlock("runtime-reload");
		}

		/// <summary>Called during coroutine while starting the application.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		protected override IEnumerator DoStartApplication()
		{
			// Order matters below. The log file comes first so later steps are logged, and the
			// command line is parsed before anything reads CommandLineArguments.
			MercuryPreferences.InitializeStatics();

			yield return this.DoSetupDiagnosticsLogFile();

			Cyrotor.DefineSymbolsLog.LogAllDefineSymbols();

			yield return this.DoParseCommandLineArguments();

			Application.LoadRegistry();
			// The keyboard lighting SDK starts unless the registry value is explicitly false; a
			// missing value defaults to true.
			if (Application.Registry.GetValue<bool>(Registers.LogitechGSDK, true))
			{
				LogitechGSDK.Initialize();
			}

			yield return this.DoSetupMaximumNumberOfOutputDebugLinesPerDiagnosticFile();

			yield return this.DoLoadPluginsScenes(Assembly.GetExecutingAssembly());

			yield return this.DoStartDigitalDistributionClient();

			var client = this.GetComponentInHierarchy<IDigitalDistributionClient>();
			if (client != null)
			{
				var platform = client.GetDigitalPlatform();
				// Cloud save support is flagged only for the listed platforms. The user registry
				// loads after this, and GameSaveDirectory later reads its cloud setting.
				if (platform == DigitalPlatform.Steam || platform == DigitalPlatform.Heroic || platform == DigitalPlatform.GOG || platform == DigitalPlatform.Epic)
					Application.IsCloudRemoteStorageSupported = true;
			}

			if (!Application.CommandLineArguments.NoRegistry)
			{
				yield return this.LoadUserRegistry().DoWaitForCompletion();
			}

			var isAutomationRunning = Cyrotor.Framework.Automation.Session.SessionConfiguration != null;

			// A forced first-time experience resets the done flag. Under automation it is marked
			// done so the screen does not block test runs.
			if (Application.CommandLineArguments.ForceFTUX)
			{
				Application.Registry.SetValue(Registers.FTUXDone, false);
			}
			else if (isAutomationRunning)
			{
				FTUXScreen.MarkFTUXAsDone();
			}

			yield return this.DoDeleteSupernumeraryDiagnosticsLogFiles();

			// DoFork starts here and plays movies while managers and databases load.
			UnityCoroutine.StartCoroutine(this, this.DoFork, ExceptionHandler);

			yield return this.DoStartManagers();

			yield return this.DoCommitDatabases();

			// The lobby id is parsed only on Steam and after the managers start, because it needs
			// the invitations service.
			if (Application.DigitalPlatform == DigitalPlatform.Steam)
			{
				yield return this.DoParseCommandLineArguments_Steam();
			}

			LogitechGSDK.SetScheme(LogitechGSDK.ColorScheme.BLACK);

			Application.StartAnalytics();

			// While the runtime reloads, the database callbacks below turn asset-bundle type
			// counts into progress for "Runtime.ReloadRuntime".
			LoadingScreen.Lock("runtime-modules");

			// Set-up loading screen counter

			Databases.LoadingOfTypesFromAssetBundle += Databases_LoadingOfTypesFromAssetBundle;
			Databases.LoadingOfTypeFromAssetBundle += Databases_LoadingOfTypeFromAssetBundle;

			yield return this.DoReloadRuntime();

			// Stop to listen to callbacks

			Databases.LoadingOfTypesFromAssetBundle -= Databases_LoadingOfTypesFromAssetBundle;
			Databases.LoadingOfTypeFromAssetBundle -= Databases_LoadingOfTypeFromAssetBundle;

			LoadingScreen.Unlock("runtime-modules");

			// The runtime is not started until DoPlayMovies sets its flag, which it does on every
			// path, including when video is disabled or no movie layer exists.
			while (this.isFinishedPlayingMovies == false)
				yield return null;

			yield return this.DoStartRuntime();

			LoadingScreen.Unlock("application");
		}

		/// <summary>Called during coroutine while starting managers.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		protected override IEnumerator DoStartManagers()
		{
			yield return base.DoStartManagers();

			var storageManagementService = Services.GetService<IStorageManagementService>();

			if (storageManagementService != null)
			{
				// Only the local-drive storage manager is pointed at GameSaveDirectory; other
				// storage services keep their own location.
				if (storageManagementService is LocalDriveStorageManager manager)
				{
					manager.ChangeDirectory(Application.GameSaveDirectory);
				}
			}
		}

		/// <summary>Called during coroutine while starting <see cref="Cyrotor.Framework.Runtime.IRuntime"/>.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		protected virtual IEnumerator DoStartRuntime()
		{
			yield return Services.DoWaitForBindService<IRuntimeService>();

			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();

			LoadingScreen.Lock("runtime");
			
			// Posts the runtime state machine's initial state; a runtime without one is only
			// logged.
			if (runtimeService.Runtime.FiniteStateMachine.InitialStateType != null)
			{
				runtimeService.Runtime.FiniteStateMachine.PostStateChange(runtimeService.Runtime.FiniteStateMachine.InitialStateType);
			}
			else
			{
				Diagnostics.LogError("Runtime instance (of type: '{0}') has no initial state.", runtimeService.Runtime.GetType().FullName);
			}
		}

		/// <summary>Called during coroutine while delaying application quit.</summary>
		/// <returns>The enumerator that handles multi-frames execution.</returns>
		private IEnumerator DoDelayApplicationQuit()
		{
			// Shows an exit screen. The "Exiting" title is set only when a localization service is
			// present; otherwise the title stays empty.
			LoadingScreen.Lock("OnApplicationQuit");
			LoadingScreen.ClearProgress();
			LoadingScreen.SetTitle(string.Empty);

			if (Services.GetService<ILocalizationService>() != null)
			{
				LoadingScreen.SetTitle("Exiting");
			}

			// The flag is set before the real quit, so the next OnApplicationQuit lets the
			// shutdown proceed.
			allowedToQuit = true;

			// Waits one frame so the exit screen can render before Unity quits.
			yield return null;

			UnityEngine.Application.Quit();
		}

		#endregion


		#region MonoBehaviour
		/// <summary>Called when the out game is being destroyed.</summary>
		protected override void OnApplicationQuit()
		{
			// The first quit request is cancelled, and the delay coroutine then requests it again.
			// StopAnalytics, base.OnApplicationQuit and Services.Clear run on every call,
			// including the cancelled one.
			if (allowedToQuit == false)
			{
				if (Application.delayedApplicationQuit == null)
				{
					Application.delayedApplicationQuit = UnityCoroutine.StartCoroutine(this, this.DoDelayApplicationQuit);
				}
				UnityEngine.Application.CancelQuit();
			}

			Application.StopAnalytics();

			base.OnApplicationQuit();

			// Clear services.
			Services.Clear();
		}

		/// <summary>Called when the application is being started.</summary>
		protected override void OnApplicationStarted()
		{
			base.OnApplicationStarted();

			Cyrotor.Diagnostics.Log("Application started.");

			// Disabling the component stops Unity from calling its per-frame methods once startup
			// is done.
			this.enabled = false;
		}

		/// <summary>Called when the application is being started.</summary>
		protected override void OnApplicationStarting()
		{
			base.OnApplicationStarting();

			Cyrotor.Diagnostics.Log("Multiplayer cross-compatibility version is {0}.", Application.MultiplayerCrossCompatibilityVersion);

			// Relative weights of the loading-screen phases, which add up to 1.0: the runtime
			// reload and outgame windows take 0.4 each, the managers and background scene 0.1
			// each.
			LoadingScreen.SetRange("Application.DoStartManagers", 0.1f);
			LoadingScreen.SetRange("Runtime.ReloadRuntime", 0.4f);
			LoadingScreen.SetRange("UI.LoadOutgameWindows", 0.4f);
			LoadingScreen.SetRange("OutGameView.DoLoadBackgroundScene", 0.1f);

			LoadingScreen.NormalizeRanges();
		}

		/// <summary>Called when the component is being destroyed.</summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}


		[UnityEngine.SerializeField]
		private PlayMovieSettings[] playMovieSettings = { new PlayMovieSettings() { Path = "Movies/CYROTOR Studios.webm", Timeout = 25 } };

		#region MonoBehaviour methods

		/// <summary>Called when a manager is being started.</summary>
		/// <param name="manager">The manager being started.</param>
		protected override void OnManagerStarting(Cyrotor.Framework.Manager manager)
		{
			// The count grows as managers begin, so the bar can move back. Example: 1 started of 3
			// starting shows one third, and dips to one quarter when a fourth begins.
			this.numberOfManagersStarting++;
			LoadingScreen.SetProgress("Application.DoStartManagers", this.numberOfManagersStarted, this.numberOfManagersStarting);
		}

		/// <summary>Called when a manager has been started.</summary>
		/// <param name="manager">The manager that has been started.</param>
		protected override void OnManagerStarted(Cyrotor.Framework.Manager manager)
		{
			this.numberOfManagersStarted++;
			LoadingScreen.SetProgress("Application.DoStartManagers", this.numberOfManagersStarted, this.numberOfManagersStarting);
		}

		/// <summary>Plays the startup movies.</summary>
		/// <returns>Enumerator that handles multi-frame execution.</returns>
		protected virtual IEnumerator DoPlayMovies()
		{
			this.IsFinishedPlayingMovies = false;

			if (!Application.CommandLineArguments.NoVideo)
			{
				// FindObjectsOfTypeAll also returns inactive cameras. The first camera carrying a
				// PostRenderMovieLayer is used, and its object is activated only while movies
				// play.
				var cameras = UnityResources.FindObjectsOfTypeAll<UnityEngine.Camera>();

				PostRenderMovieLayer postRenderMovieLayer = null;

				for (var i = 0; i < cameras.Length; ++i) {
					postRenderMovieLayer = cameras[i].GetComponent<PostRenderMovieLayer>();
					if (postRenderMovieLayer != null) {
						break;
					}
				}

				if (postRenderMovieLayer != null)
				{
					postRenderMovieLayer.gameObject.SetActive(true);

					// Movies play one after another, each waiting for DoPlayMovie to finish or
					// reach its timeout.
					for (var movieIndex = 0; movieIndex < this.playMovieSettings.Length; movieIndex++)
					{
						Diagnostics.Log("Start play movie ({0}) with timeout ({1})", this.playMovieSettings[movieIndex].Path, this.playMovieSettings[movieIndex].Timeout);
						yield return postRenderMovieLayer.DoPlayMovie(this.playMovieSettings[movieIndex].Path, this.playMovieSettings[movieIndex].Timeout);
						Diagnostics.Log("End play movie {0}", this.playMovieSettings[movieIndex].Path);
					}

					postRenderMovieLayer.gameObject.SetActive(false);
				}
				else
				{
					Diagnostics.LogWarning("Cannot play movie(s) because there is no active camera with a component of type 'PostRenderMovieLayer'.");
				}
			}

			this.IsFinishedPlayingMovies = true;
		}

		[Serializable]
		public struct PlayMovieSettings
		{
			public string Path;
			public float Timeout;
		}

		/// <summary>Counts the database types about to be loaded from an asset bundle.</summary>
		private void Databases_LoadingOfTypesFromAssetBundle(string assetBundleName, Type[] types)
		{
			// Called once per asset bundle. Example: bundles announcing 5 and 3 types give a
			// denominator of 8.
			this.numberOfDatabaseTypesToLoadFromAssetBundles += types.Length;
		}

		/// <summary>Updates the loading progress when a database type has been loaded from an asset bundle.</summary>
		private void Databases_LoadingOfTypeFromAssetBundle(string assetBundleName, Type type, UnityObject[] objects)
		{
			this.numberOfDatabaseTypesLoadedFromAssetBundles++;
			LoadingScreen.SetProgress("Runtime.ReloadRuntime", this.numberOfDatabaseTypesLoadedFromAssetBundles, this.numberOfDatabaseTypesToLoadFromAssetBundles);
		}

		/// <summary>
		/// Used for the DoFork and DoPlayMovies coroutines; any exception they raise is logged and
		/// ends the application.
		/// </summary>
		private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
			Diagnostics.Log("Calling Application.Quit() now...");
			Quit();
		}
		#endregion

		#endregion


		#region Event handlers
		private void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
		{
			// On runtime unload, the lighting palette and key bindings are reloaded.
			if (e.Action == RuntimeChangeAction.Unload) 
			{
				LogitechGSDK.LoadPalette();
				LogitechGSDK.LoadKeyBindings();
			}
		}
		
		private void RuntimeService_RuntimeException(object sender, RuntimeExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);

			if (e.Exception is Cyrotor.Framework.Runtime.RuntimeLoadException runtimeLoadException)
			{
				// A load failure that names at least one module configuration is retried once
				// through DelayCall with ReloadRuntime(null). If the retry then fails without
				// configurations attached, the handler quits instead.
				if (runtimeLoadException.RuntimeModuleConfigurations != null && runtimeLoadException.RuntimeModuleConfigurations.Length >= 1)
				{
					var runtimeService = Services.GetService<IRuntimeService>();

					if (runtimeService != null)
					{
						Diagnostics.Log($"Failed to load runtime configuration(s) of {runtimeLoadException.RuntimeModuleConfigurations.Length}; trying to load default configuration instead...");
						DelayCall(() => runtimeService.ReloadRuntime(null), 1);
						return;
					}
				}
			}

			Diagnostics.Log("Calling Application.Quit() now...");
			Quit();
		}
		#endregion

		#region Command line arguments
		protected IEnumerator DoParseCommandLineArguments_Steam()
		{
			Diagnostics.Log("Parsing the command line arguments...");
			// Command line
			var commandLineArgs = Environment.GetCommandLineArgs();

			// Lobby
			var connectLobbyCommandIndex = Array.IndexOf(commandLineArgs, "+connect_lobby");

			// Expects "+connect_lobby" followed by a numeric id. Example: "+connect_lobby 1234"
			// parses lobbyId 1234; a missing or non-numeric value skips the lobby.
			if (connectLobbyCommandIndex >= 0 &&
				commandLineArgs.Length > (connectLobbyCommandIndex + 1) &&
				ulong.TryParse(commandLineArgs[connectLobbyCommandIndex + 1], out ulong lobbyId))
			{
				var client = Services.GetService<IInvitationsService>() as SteamworksDigitalDistributionClient;
				Cyrotor.AsyncOperation<Cyrotor.Framework.Networking.NetworkIdentifier> parseOperation = client.TranslateSteamIDLobby(lobbyId);

				// A translation failure shows a modal message to the player, and the coroutine
				// still waits for the operation to complete.
				parseOperation.UponException(exception =>
				{
					MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
					{
						Title = "%MultiplayerInvitationFailedMessageBoxTitle",
						Description = "%MultiplayerInvitationFailedMessageBoxDescription",
						Buttons = new MessageBoxButton.Data[]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Ok, null)
						}
					});
				});

				yield return parseOperation.DoWaitForCompletion();
				Application.CommandLineArguments.ConnectLobby = parseOperation.Result.Value;
			}
		}

		/// <summary>Fake Coroutine to Parsing the command line arguments</summary>
		protected IEnumerator DoParseCommandLineArguments()
		{
			Diagnostics.Log("Parsing the command line arguments...");

            var commandLineArgs = Environment.GetCommandLineArgs();
            // A new argument object is created on each call, so values from an earlier parse do
            // not carry over.
            Application.CommandLineArguments = new CommandLineArguments();
			global::CommandLine.Parser.Default.ParseArguments(commandLineArgs, Application.CommandLineArguments);
			if (Application.CommandLineArguments.NoAnalytics)
			{
				Application.disableAnalytics = true;
			}
			else
			{
				Application.disableAnalytics = false;
			}

			Application.commandLineEndPoints = ApplicationAnalyticsEndPoints.None;
			Application.commandLineFilters = ApplicationAnalyticsEventFilters.None;

			var analyticsCommand = CommandLineArguments.ForceAnalytics;
			if (analyticsCommand != null)
			{
				// "--forceanalytics" given with no values only logs an error and forces nothing.
				if (analyticsCommand.Length == 0)
				{
					Diagnostics.LogError("The command line argument '--forceanalytics' must have at least one option, possible options are: ai, autotest, public");
				}
				else
				{
					for (int commandIndex = 0; commandIndex < analyticsCommand.Length; commandIndex++)
					{
						var command = analyticsCommand[commandIndex];
						if (string.IsNullOrEmpty(command))
						{
							Diagnostics.LogError("The command line is missing an analytic type after '--forceanalytics' option, arguments are: ai, autotest, public");
							break;
						}

						// Example: "ai public" sets the AI filter and the Public endpoint. Inside
						// the switch, continue moves to the next value, so only unknown values
						// reach the warning. An empty value stops the loop and ignores any values
						// after it.
						switch (command)
						{
							case "ai": Application.commandLineFilters |= ApplicationAnalyticsEventFilters.AI; continue;
							case "autotest": Application.commandLineFilters |= ApplicationAnalyticsEventFilters.AutoTests; continue;
							case "public": Application.commandLineEndPoints |= ApplicationAnalyticsEndPoints.Public; continue;
						}

						Diagnostics.LogWarning("Command line argument " + command + " for command --forceanalytics could not be found, possible options are: ai, autotest, public");
					}
				}
			}

			// All the work above happens in the first step, so a yield return on this coroutine
			// completes without waiting a frame.
			yield break;
		}
        #endregion
        #endregion
    }
}
