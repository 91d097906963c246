// Stand-in for the framework's application base: finds the managers in its hierarchy and starts them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Cyrotor.Framework
{
	public class Application : Behaviour
	{
		private static readonly string DefaultName = "Application";

		public static class VersionAccessibility
		{
			public const Accessibility Experimental = Accessibility.Experimental;

			public const Accessibility Explorer = Accessibility.EnabledForPlayer;
		}

		public static class AccessibilityVersion
		{
			public const Accessibility External = Accessibility.Experimental;

			public const Accessibility Update3 = Accessibility.Public;
		}

		private readonly List<Manager> managers = new List<Manager>();

		private static bool userRegistryLoaded;

		static Application()
		{
			Application.Name = Application.DefaultName;
			Application.Version = new Version(0, 0, 0, Accessibility.Alpha);
			Application.Registry = new ApplicationRegistry();
		}

		public static Application Instance { get; private set; }

		public static event UnityEngine.Application.LogCallback logMessageReceived
		{
			add
			{
				UnityEngine.Application.logMessageReceived += value;
			}
			remove
			{
				UnityEngine.Application.logMessageReceived -= value;
			}
		}

		public static bool isPlaying
		{
			get
			{
				return UnityEngine.Application.isPlaying;
			}
		}

		public static bool isEditor
		{
			get
			{
				return UnityEngine.Application.isEditor;
			}
		}

		public static UnityEngine.RuntimePlatform platform
		{
			get
			{
				return UnityEngine.Application.platform;
			}
		}

		public static string dataPath
		{
			get
			{
				return UnityEngine.Application.dataPath;
			}
		}

		public static int targetFrameRate
		{
			get
			{
				return UnityEngine.Application.targetFrameRate;
			}
			set
			{
				UnityEngine.Application.targetFrameRate = value;
			}
		}

		public static void OpenURL(string url)
		{
			UnityEngine.Application.OpenURL(url);
		}

		public static string Name { get; protected set; }

		public static Version Version { get; protected set; }

		public static ApplicationIdentifier ApplicationIdentifier { get; protected set; }

		public static ApplicationRegistry Registry { get; private set; }

		public static DigitalDistribution.DigitalPlatform DigitalPlatform { get; protected set; }

		public static bool IsQuitting { get; private set; }

		public static System.Guid AnalyticsGuid { get; } = System.Guid.NewGuid();

		public static bool IsStarted { get; private set; }

		public static string UserName
		{
			get
			{
				return Environment.UserName;
			}
		}

		public static string GameDirectory
		{
			get
			{
				return AppContext.BaseDirectory;
			}
		}

		public static string UserDirectory
		{
			get
			{
				string directory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), Application.Name ?? Application.DefaultName);
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		public static string GameSaveDirectory
		{
			get
			{
				string directory = System.IO.Path.Combine(Application.UserDirectory, "Saved Games");
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		public static string TempDirectory
		{
			get
			{
				string directory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Application.Name ?? Application.DefaultName);
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		public static string TempCacheDirectory
		{
			get
			{
				string directory = System.IO.Path.Combine(Application.TempDirectory, "Cache");
				Directory.CreateDirectory(directory);
				return directory;
			}
		}

		public static string RegistryFilePath
		{
			get
			{
				return System.IO.Path.Combine(Application.UserDirectory, "Registry.xml");
			}
		}

		public IReadOnlyList<Manager> Managers
		{
			get
			{
				return this.managers;
			}
		}

		public static void Quit()
		{
			Application.IsQuitting = true;
			UnityEngine.Application.Quit();
		}

		public static void Quit(int exitCode)
		{
			Application.IsQuitting = true;
			UnityEngine.Application.Quit(exitCode);
		}

		public static void LoadRegistry()
		{
			Application.Registry.ImportCommandLine(Environment.GetCommandLineArgs());
		}

		public AsyncOperation LoadUserRegistry()
		{
			var operation = new AsyncOperation();
			try
			{
				Application.Registry.Load(Application.RegistryFilePath);
				Application.Registry.ImportCommandLine(Environment.GetCommandLineArgs());
				Application.userRegistryLoaded = true;
				operation.Close();
			}
			catch (Exception exception)
			{
				operation.Close(exception);
			}
			return operation;
		}

		public void SaveUserRegistry()
		{
			try
			{
				Application.Registry.Save(Application.RegistryFilePath);
			}
			catch (Exception exception)
			{
				Diagnostics.LogException(exception);
			}
		}

		protected static void LoadVersionFromAssemblyAttribute(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException(nameof(assembly));
			}
			System.Version version = assembly.GetName().Version;
			if (version != null)
			{
				Application.Version = new Version(version.Major, version.Minor, Math.Max(0, version.Build), Application.Version.Accessibility);
			}
		}

		public T GetComponentInHierarchy<T>() where T : class
		{
			T component = this.GetComponentInChildren<T>(true);
			if (component == null)
			{
				component = this.GetComponentInParent<T>();
			}
			return component;
		}

		protected override void Awake()
		{
			base.Awake();
			Application.Instance = this;
			Application.IsQuitting = false;
			Application.userRegistryLoaded = false;
			Automation.Session.Configure(Environment.GetCommandLineArgs());
		}

		protected new virtual void Start()
		{
			UnityCoroutine.StartCoroutine(this, this.DoStart, this.Application_StartException);
			if (Automation.Session.SessionConfiguration != null)
			{
				Automation.Session.Start(this);
			}
		}

		protected override void OnDestroy()
		{
			if (Application.Instance == this)
			{
				Application.Instance = null;
			}
			base.OnDestroy();
		}

		protected virtual void OnApplicationQuit()
		{
			Application.IsQuitting = true;
			if (Application.userRegistryLoaded)
			{
				this.SaveUserRegistry();
			}
		}

		protected virtual void OnApplicationStarting()
		{
		}

		protected virtual void OnApplicationStarted()
		{
			Application.IsStarted = true;
		}

		protected virtual void OnManagerStarting(Manager manager)
		{
		}

		protected virtual void OnManagerStarted(Manager manager)
		{
		}

		protected virtual IEnumerator DoStartApplication()
		{
			yield return this.DoStartManagers();
		}

		protected virtual IEnumerator DoStartManagers()
		{
			this.managers.Clear();
			this.managers.AddRange(this.GetComponentsInChildren<Manager>(true));

			var running = new List<KeyValuePair<Manager, UnityCoroutine>>();
			foreach (Manager manager in this.managers)
			{
				if (manager.IsStarted || manager.IsStarting)
				{
					continue;
				}
				this.OnManagerStarting(manager);
				running.Add(new KeyValuePair<Manager, UnityCoroutine>(manager, UnityCoroutine.StartCoroutine(manager, manager.DoStartManager(), this.Manager_StartException)));
			}

			while (running.Count > 0)
			{
				for (int index = running.Count - 1; index >= 0; index--)
				{
					KeyValuePair<Manager, UnityCoroutine> pair = running[index];
					if (pair.Value.IsFinished)
					{
						running.RemoveAt(index);
						if (pair.Key.IsStarted)
						{
							this.OnManagerStarted(pair.Key);
						}
					}
				}
				if (running.Count > 0)
				{
					yield return null;
				}
			}
		}

		protected virtual IEnumerator DoShutdownManagers()
		{
			for (int index = this.managers.Count - 1; index >= 0; index--)
			{
				if (this.managers[index] != null)
				{
					yield return this.managers[index].DoShutdown();
				}
			}
		}

		protected virtual IEnumerator DoSetupDiagnosticsLogFile()
		{
			yield break;
		}

		protected virtual IEnumerator DoSetupMaximumNumberOfOutputDebugLinesPerDiagnosticFile()
		{
			yield break;
		}

		protected virtual IEnumerator DoDeleteSupernumeraryDiagnosticsLogFiles()
		{
			yield break;
		}

		protected virtual IEnumerator DoLoadPluginsScenes(Assembly assembly)
		{
			yield break;
		}

		protected virtual IEnumerator DoStartDigitalDistributionClient()
		{
			yield break;
		}

		protected virtual IEnumerator DoChangeDisplaySettings()
		{
			yield break;
		}

		protected virtual IEnumerator DoCommitDatabases()
		{
			Databases.Commit();
			yield break;
		}

		private IEnumerator DoStart()
		{
			this.OnApplicationStarting();
			yield return this.DoStartApplication();
			this.OnApplicationStarted();
		}

		private void Application_StartException(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}

		private void Manager_StartException(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}
	}
}
