using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mercury.Player
{
	/// <summary>
	/// Plays the engine's part: builds what the start scene of the chosen program holds, then runs frames until the
	/// program quits or the frame limit passes.
	/// </summary>
	/// <remarks>
	/// Usage: Player [game|worldgenerator|terrain|pawn] [--frames N] [the program's own options...]
	/// </remarks>
	public static class Program
	{
		/// <summary>
		/// The application component of each program, and the managers that its scene holds as the application's children.
		/// </summary>
		public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
		{
			{
				"game", new[]
				{
					"Cyrotor.Mercury.Application",
					"Cyrotor.Mercury.Runtime.RuntimeManager",
					"Cyrotor.Mercury.Runtime.ViewManager",
					"Cyrotor.Mercury.Game.GameManager",
					"Cyrotor.Mercury.Session.SessionManager",
					"Cyrotor.Mercury.Session.CommandManager",
					"Cyrotor.Mercury.Options.GameOptionsManager",
					"Cyrotor.Mercury.Input.InputManager",
					"Cyrotor.Mercury.Input.NoAutoDetectInputManager",
					"Cyrotor.Mercury.Input.InputEmulationManager",
					"Cyrotor.Mercury.Input.NullClipboardManager",
					"Cyrotor.Mercury.UI.UIManager",
					"Cyrotor.Mercury.Overlay.PopupWindowManager",
					"Cyrotor.Mercury.PlayerProfile.PlayerProfileService",
					"Cyrotor.Mercury.DigitalDistribution.DownloadableContentManager",
					"Cyrotor.Mercury.Persona.PersonaManager",
					"Cyrotor.Mercury.Avatar.AvatarManager",
					"Cyrotor.Mercury.Tutorial.TutorialManager",
					"Cyrotor.Mercury.Tutorial.TutorialRegistry",
					"Cyrotor.Mercury.EffectMapper.EffectMapperManager",
					"Cyrotor.Mercury.Animation.MecanimEventManager",
					"Cyrotor.Mercury.Audio.AudioScaleManager",
					"Cyrotor.Mercury.Audio.AudioNarratorManager",
					"Cyrotor.Mercury.Interactions.InteractionManager",
					"Cyrotor.Mercury.Invitation.InvitationManager",
					"Cyrotor.Mercury.StateShare.StateShareBufferManager",
					"Cyrotor.Mercury.WaitForSecondsManager",
					"Cyrotor.Framework.Storage.LocalDrive.LocalDriveStorageManager",
					"Cyrotor.Framework.Localization.LocalizationManager",
					"Cyrotor.Framework.Input.ActionMapper",
					"Cyrotor.Framework.Presentation.MouseCursorManager",
					"Cyrotor.Wwise.Audio.AudioManager",
					"Cyrotor.Steamworks.DigitalDistribution.SteamworksDigitalDistributionClient",
					"Cyrotor.Framework.StateShare.StateShareTransactionManager",
					"Cyrotor.Mercury.UI.Magnification.VirtualScreenController",
					"Cyrotor.Mercury.SplashScreen",
				}
			},
			{ "worldgenerator", new[] { "Cyrotor.Mercury.WorldGeneratorApplication", "Cyrotor.Framework.Runtime.RuntimeManager" } },
			{ "terrain", new[] { "ApplicationMercuryTerrain", "Cyrotor.Framework.Runtime.RuntimeManager", "Cyrotor.Mercury.Presentation.Presentation" } },
			{ "pawn", new[] { "ApplicationPawnIntegration", "Cyrotor.Framework.Runtime.RuntimeManager" } },
		};

		/// <summary>
		/// What the scene holds under a manager: the view manager's views.
		/// </summary>
		public static readonly Dictionary<string, string[]> ManagerChildren = new Dictionary<string, string[]>
		{
			{
				"Cyrotor.Mercury.Runtime.ViewManager", new[]
				{
					"Cyrotor.Mercury.Presentation.OutGameView",
					"Cyrotor.Mercury.Presentation.InGameView",
					"Cyrotor.Mercury.Presentation.EmptyView",
					"Cyrotor.Mercury.Presentation.MapEditorView",
				}
			},
		};

		/// <summary>
		/// The prefab references of the game's scene objects and windows that the code instantiates as a given component,
		/// which a blank prefab's plain transform does not hold: the component, its field, and the component of the
		/// prefab that the player puts there (a blank prefab of that type).
		/// </summary>
		public static readonly string[][] PrefabFields =
		{
			new[] { "UIManager", "loadingScreenPrefab", "LoadingScreen" },
			new[] { "LobbyScreen_LobbySlotsPanel", "lobbySlotSample", "LobbySlot" },
			new[] { "LobbyScreen_GameOptionsPanel", "optionCardSample", "GameOptionCard" },
		};

		/// <summary>
		/// The game's UI scene: the windows manager, and its groups in their order, each with the windows that the
		/// code looks up in it.
		/// </summary>
		public static readonly KeyValuePair<string, string[]>[] UIScene =
		{
			new KeyValuePair<string, string[]>("InGameBackgroundGroup", new string[0]),
			new KeyValuePair<string, string[]>("InGamePinsGroup", new string[0]),
			new KeyValuePair<string, string[]>("InGameSelectionGroup", new[]
			{
				"BattleScreen",
				"PinsWindow",
			}),
			new KeyValuePair<string, string[]>("InGameFullscreenGroup", new string[0]),
			new KeyValuePair<string, string[]>("InGameOverlaysGroup", new[]
			{
				"CivicsScreen",
				"EmpireBanner",
				"ControlBanner",
				"ControlBannerReligionPopup",
				"ControlBannerSocietyPopup",
				"ControlBannerTechnologyPopup",
				"EmpireScreen",
				"EndGameWindow",
				"EndTurnWindow",
				"MandatoryBanner",
				"NotificationBanner",
				"ReligionTenetsScreen",
				"TechnologyScreen",
				"ToastBanner",
				"InGameOptionsWindow",
				"AllSettlementsWindow",
				"ReligionChoiceWindow",
			}),
			new KeyValuePair<string, string[]>("OutGameScreensGroup", new[]
			{
				"MainMenuScreen",
				"FTUXScreen",
				"FullScreenAvatarWindow",
				"G2GConnectionScreen",
				"ScenariosMenuScreen",
				"LobbyScreen",
				"JoinGameScreen",
			}),
			new KeyValuePair<string, string[]>("FullscreenGroup", new string[0]),
			new KeyValuePair<string, string[]>("SystemFullscreenGroup", new[]
			{
				"SystemSettingsScreen",
				"LoadSavesScreen",
				"TutorialVideosScreen",
				"FullScreenVideoWindow",
				"TwoThirdVideoWindow",
				"MessageModalWindow",
				"PauseMenuModalWindow",
				"StateShareScreen",
			}),
			new KeyValuePair<string, string[]>("SystemOverlaysGroup", new[]
			{
				"BrowserModalWindow",
				"HelpLayerScreen",
				"MagnifyingToggleWindow",
				"MercuryTooltipWindow",
			}),
		};

		/// <summary>
		/// Starts the program named by the first argument (the game by default) and runs its frames.
		/// </summary>
		public static int Main(string[] arguments)
		{
			string program = arguments.Length > 0 && !arguments[0].StartsWith("-") ? arguments[0] : "game";
			int frameLimit = 10000;
			int frames = Array.IndexOf(arguments, "--frames");
			if (frames >= 0 && frames + 1 < arguments.Length)
			{
				frameLimit = int.Parse(arguments[frames + 1]);
			}

			if (!Program.Scenes.ContainsKey(program))
			{
				Console.Error.WriteLine("Unknown program '" + program + "'; one of: " + string.Join(", ", Program.Scenes.Keys));
				return 2;
			}

			Program.LoadScene(program);
			int ran = PlayerLoopDriver.Run(frameLimit);
			Console.WriteLine("[Player] " + program + " ran " + ran + " frames" + (PlayerLoopDriver.QuitRequested ? " and quit." : "."));
			Cyrotor.Framework.Runtime.IRuntimeService runtimeService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>();
			Console.WriteLine("[Player] Runtime state: " + (runtimeService?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name ?? "none"));
			Console.WriteLine("[Player] Windows shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Cyrotor.UI.Windows.UIWindow>().Where(window => window.Shown).Select(window => window.GetType().Name)));
			return 0;
		}

		/// <summary>
		/// Builds the scene of a program the way the engine loads it: every object and component first, then Awake and
		/// OnEnable on all of them.
		/// </summary>
		public static GameObject LoadScene(string program)
		{
			string[] typeNames = Program.Scenes[program];
			var assemblies = new[] { System.Reflection.Assembly.Load("Mercury"), typeof(PlayerLoopDriver).Assembly };
			Func<string, Type> findType = name => assemblies.Select(assembly => assembly.GetType(name)).FirstOrDefault(type => type != null) ?? throw new TypeLoadException(name);
			GameObject application = new GameObject(typeNames[0].Split('.').Last());
			application.SetActive(false);
			application.AddComponent(findType(typeNames[0]));
			foreach (string typeName in typeNames.Skip(1))
			{
				Component manager = Program.InstantiateBlank(findType(typeName), application.transform);
				if (Program.ManagerChildren.TryGetValue(typeName, out string[] children))
				{
					foreach (string child in children)
					{
						Program.InstantiateBlank(findType(child), manager.transform);
					}
				}
			}

			if (program == "game")
			{
				Program.FillPrefabFields(assemblies[0], application);
				PlayerLoopDriver.SceneBuilder = sceneName => Program.BuildUIScene(assemblies[0], sceneName);
			}

			application.SetActive(true);
			return application;
		}

		/// <summary>
		/// Builds the UI scene when the UI manager loads it (the game names it by an empty name): the windows come in as
		/// instances of blank prefabs of their type.
		/// </summary>
		private static void BuildUIScene(System.Reflection.Assembly assembly, string sceneName)
		{
			if (sceneName != string.Empty)
			{
				return;
			}

			Type[] components = assembly.GetTypes().Where(type => typeof(Component).IsAssignableFrom(type)).ToArray();
			Func<string, Type> findType = name => components.First(type => type.Name == name);
			GameObject root = new GameObject("UI", typeof(RectTransform), typeof(Cyrotor.UI.UITransform));
			root.SetActive(false);
			root.AddComponent(findType("WindowsManager"));
			foreach (KeyValuePair<string, string[]> group in Program.UIScene)
			{
				GameObject groupObject = new GameObject(group.Key, typeof(RectTransform), typeof(Cyrotor.UI.UITransform));
				groupObject.transform.SetParent(root.transform);
				groupObject.AddComponent(findType(group.Key));
				foreach (string window in group.Value)
				{
					Program.InstantiateBlank(findType(window), groupObject.transform);
				}
			}

			Program.FillPrefabFields(assembly, root);
			root.SetActive(true);
		}

		/// <summary>
		/// Puts in the prefab references that the scene's objects hold under the root (see <see cref="PrefabFields"/>).
		/// </summary>
		private static void FillPrefabFields(System.Reflection.Assembly assembly, GameObject root)
		{
			Type[] components = assembly.GetTypes().Where(type => typeof(Component).IsAssignableFrom(type)).ToArray();
			foreach (string[] prefabField in Program.PrefabFields)
			{
				Type prefabType = components.First(type => type.Name == prefabField[2]);
				foreach (Component component in root.GetComponentsInChildren(components.First(type => type.Name == prefabField[0]), true))
				{
					System.Reflection.FieldInfo field = component.GetType().GetField(prefabField[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
					field.SetValue(component, ((Component)Resources.Load(prefabType.Name, prefabType)).transform);
				}
			}
		}

		/// <summary>
		/// Puts an instance of a blank prefab of that type under the parent, named as the type.
		/// </summary>
		private static Component InstantiateBlank(Type type, Transform parent)
		{
			Component instance = (Component)UnityEngine.Object.Instantiate(Resources.Load(type.Name, type), parent);
			instance.name = type.Name;
			return instance;
		}
	}
}
