// Stand-in for the engine's Application.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static readonly List<string> openedUrls = new List<string>();

		public static event LogCallback logMessageReceived;

		public static event LogCallback logMessageReceivedThreaded;

		public static event Func<bool> wantsToQuit;

		public static event Action quitting;

		public static event Action<bool> focusChanged;

		public static event Action lowMemory;

		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isBatchMode => true;
		public static bool isFocused => true;
		public static bool isMobilePlatform => false;
		public static bool isConsolePlatform => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		/// <summary>
		/// Reachability is fixed at NotReachable whatever the network, unlike Unity, which reports
		/// the device's connection.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
		public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), companyName, productName);
		public static string consoleLogPath => string.Empty;
		public static string version { get; set; } = "0.0.0";
		public static string unityVersion => "2019.4.0f1";
		public static string productName { get; set; } = "Player";
		public static string companyName { get; set; } = "DefaultCompany";
		public static string identifier { get; set; } = "com.DefaultCompany.Player";
		public static string buildGUID => string.Empty;
		public static string absoluteURL => string.Empty;
		public static bool genuine => true;
		public static bool genuineCheckAvailable => false;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; } = true;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		internal static bool isQuitting { get; private set; }
		internal static bool quitRequested { get; private set; }
		internal static int exitCode { get; private set; }
		internal static IReadOnlyList<string> OpenedUrls => openedUrls;

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}

		internal static void RaiseFocusChanged(bool focus)
		{
			focusChanged?.Invoke(focus);
		}

		internal static void RaiseLowMemory()
		{
			lowMemory?.Invoke();
		}

		internal static void ResetState()
		{
			isQuitting = false;
			quitRequested = false;
			exitCode = 0;
			openedUrls.Clear();
		}

		public static void Quit()
		{
			// A quit cancelled in OnApplicationQuit and asked again later keeps the exit code it was first asked with.
			Quit(exitCode);
		}

		/// <summary>
		/// Quit only flags a request for ProcessQuitRequest, unlike Unity, where the player starts
		/// shutting down on its own.
		/// </summary>
		public static void Quit(int exitCode)
		{
			if (!isQuitting)
			{
				quitRequested = true;
				Application.exitCode = exitCode;
			}
		}

		internal static void ProcessQuitRequest()
		{
			if (!quitRequested)
			{
				return;
			}
			quitRequested = false;
			if (wantsToQuit != null)
			{
				foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
				{
					if (!handler())
					{
						return;
					}
				}
			}
			isQuitting = true;
			Engine.SendToAll("OnApplicationQuit");
			if (isQuitting)
			{
				quitting?.Invoke();
			}
		}

		public static void CancelQuit()
		{
			isQuitting = false;
		}

		/// <summary>
		/// OpenURL only records the address in OpenedUrls, unlike Unity, which hands it to the
		/// system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return false;
		}
	}
}
