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
		/// The UI mappers that the game's windows take by name while they load: the game's data tables are not here, so the
		/// player puts blank ones in.
		/// </summary>
		public static readonly KeyValuePair<string, string>[] StartUIMappers =
		{
			new KeyValuePair<string, string>("Cyrotor.UI.UIMapper", "ValidateRenameButton"),
			new KeyValuePair<string, string>("Cyrotor.UI.UIMapper", "CancelRenameButton"),
			new KeyValuePair<string, string>("Cyrotor.Mercury.UI.OptionsGroupUIMapper", "GameOptionGroup_LobbyWorldOptions"),
			new KeyValuePair<string, string>("Cyrotor.Mercury.UI.OptionsGroupUIMapper", "GameOptionGroup_LobbyPaceOptions"),
			new KeyValuePair<string, string>("Cyrotor.Mercury.UI.OptionsGroupUIMapper", "GameOptionGroup_LobbyDifficultyOptions"),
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
		/// The presentation prefab that the in-game view instantiates (and that the terrain viewer's scene holds): a
		/// presentation with, as children, the controllers that it starts, each with the scene objects that the controller
		/// looks up under it, and the scene objects that the controllers wait for.
		/// </summary>
		public static readonly KeyValuePair<string, string[]>[] PresentationPrefab =
		{
			new KeyValuePair<string, string[]>("PresentationCoroutineController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationStartupController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerrainController", new[] { "TileInfoToConstHexBufferProvider" }),
			new KeyValuePair<string, string[]>("PresentationWorldController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationCameraController", new[] { "PresentationCameraMover" }),
			new KeyValuePair<string, string[]>("PresentationCameraSequenceController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationCursorController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationVisibilityController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationGameObjectPoolController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationEntityMeshController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationEntityFactoryController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationAnimationController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationChoreographyController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationBattleController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationBattlePreviewController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationArtilleryStrikeController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationAirStrikeController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationAirPatrolController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationPathfindingController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationPathfindRenderingController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerritoryController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerritoryHighlightController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationFrontiersController", new[] { "MercuryTerritoryDataProvider", "FrontiersRenderer" }),
			new KeyValuePair<string, string[]>("PresentationGridController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTradeRoadController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationFimsController", new[] { "FxComponentFIMS" }),
			new KeyValuePair<string, string[]>("PresentationLandmarkController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTileFeedbackController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationNuclearFocusController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationPawnColorController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationAvatarController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationNarratorController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTutorialController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationUIController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationGameShortcutController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationAIController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationCheatsController", new string[0]),
			new KeyValuePair<string, string[]>("CameraGraphicService", new string[0]),
			new KeyValuePair<string, string[]>("ProceduralTerrainRenderer", new string[0]),
			new KeyValuePair<string, string[]>("FogOfWarRenderer", new string[0]),
			new KeyValuePair<string, string[]>("FxManager", new[] { "FxComponentShurikenNewParticleAdder", "FxComponentBlobHgFxAnchorDataBuffer", "FxComponentLevelBuildParticleAdder", "PresentationEntityFeedbackManager" }),
			new KeyValuePair<string, string[]>("RenderFeatureProvider", new string[0]),
			new KeyValuePair<string, string[]>("WorldLabelRenderer", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerritoryLabels", new string[0]),
			new KeyValuePair<string, string[]>("PawnManager", new string[0]),
			new KeyValuePair<string, string[]>("MercuryLight", new string[0]),
			new KeyValuePair<string, string[]>("PollutionPostProcessVolumes", new string[0]),
		};

		/// <summary>
		/// The game's UI scene: the windows manager, and its groups in their order, each with the windows that the
		/// code looks up in it. The lobby screen and the open-dev menu screen are left out: they build their cards from
		/// the game's option definitions, whose data tables are not here.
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
				if (typeName == "Cyrotor.Mercury.Presentation.Presentation")
				{
					UnityEngine.Object.Instantiate(Program.BuildPresentationPrefab(), application.transform).name = "Presentation";
					continue;
				}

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
				application.GetComponentInChildren<Cyrotor.Mercury.Presentation.InGameView>(true).PresentationPrefab = Program.BuildPresentationPrefab();
				Component uiManager = application.GetComponentInChildren(findType("Cyrotor.Mercury.UI.UIManager"), true);
				uiManager.GetType().GetField("loadingScreenPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(uiManager, ((Component)Resources.Load("LoadingScreen", findType("Cyrotor.Mercury.LoadingScreen"))).transform);
				Cyrotor.Framework.IDatabase<Cyrotor.UI.UIMapper> uiMappers = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.UI.UIMapper>(false);
				foreach (KeyValuePair<string, string> uiMapper in Program.StartUIMappers)
				{
					var blank = (Cyrotor.UI.UIMapper)Activator.CreateInstance(findType(uiMapper.Key));
					blank.Name = new Cyrotor.StaticString(uiMapper.Value);
					uiMappers.Add(blank);
				}

				PlayerLoopDriver.SceneBuilder = sceneName => Program.BuildUIScene(assemblies[0], sceneName);
				Program.BuildMapEditorPresentation(application.GetComponentInChildren<Cyrotor.Mercury.Presentation.MapEditorView>(true));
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

			root.SetActive(true);
		}

		/// <summary>
		/// Builds the presentation prefab: blank prefabs of the presentation, its controllers and its scene objects, put
		/// together as the prefab holds them; it stays out of the scene until it is instantiated.
		/// </summary>
		private static Cyrotor.Mercury.Presentation.Presentation BuildPresentationPrefab()
		{
			Type[] components = typeof(Cyrotor.Mercury.Presentation.Presentation).Assembly.GetTypes().Concat(typeof(PlayerLoopDriver).Assembly.GetTypes()).Where(type => typeof(Component).IsAssignableFrom(type)).ToArray();
			Func<string, Component> loadBlank = name => (Component)Resources.Load(name, components.First(type => type.Name == name));
			var presentation = (Cyrotor.Mercury.Presentation.Presentation)loadBlank("Presentation");
			foreach (KeyValuePair<string, string[]> child in Program.PresentationPrefab)
			{
				Component controller = loadBlank(child.Key);
				controller.transform.SetParent(presentation.transform, false);
				foreach (string sceneObject in child.Value)
				{
					loadBlank(sceneObject).transform.SetParent(controller.transform, false);
				}
			}

			// The path renderer names its settings asset and its output's material.
			var pathRenderer = presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationPathfindRenderingController>(true);
			Program.SetSerializedField(pathRenderer, "pathfindRenderingSettings", new Cyrotor.Framework.Guid(System.Guid.NewGuid()));
			var renderOutputs = (Array)Program.GetSerializedField(pathRenderer, "renderOutputs");
			object renderOutput = renderOutputs.GetValue(0);
			Program.SetSerializedField(renderOutput, "material", new Cyrotor.Framework.Guid(System.Guid.NewGuid()));
			renderOutputs.SetValue(renderOutput, 0);

			// The territory look settings hold one influence style a criterion.
			var territoryController = presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationTerritoryController>(true);
			Program.SetSerializedField(Program.GetSerializedField(territoryController, "visualSettings"), "territoryInfluenceStyles", new[] { Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle.DefaultValue });
			return presentation;
		}

		/// <summary>
		/// Reads a serialized field of a prefab's component or asset, as the engine's serializer does.
		/// </summary>
		private static object GetSerializedField(object target, string field)
		{
			return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Sets a serialized field of a prefab's component or asset, as the engine's serializer does.
		/// </summary>
		private static void SetSerializedField(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// Gives the map editor view its presentation prefab: the terrain editor (disabled until the view has loaded the
		/// assets), and the effects manager with the level build particle adder that the view waits for.
		/// </summary>
		private static void BuildMapEditorPresentation(Cyrotor.Mercury.Presentation.MapEditorView view)
		{
			GameObject prefab = (GameObject)Resources.Load("MapEditorPresentation");
			prefab.AddComponent<Cyrotor.Mercury.Terrain.RuntimeTerrainEditor>().enabled = false;
			prefab.AddComponent<Cyrotor.Graphics.Fx.FxManager>();
			prefab.AddComponent<Cyrotor.Mercury.Terrain.Fx.FxComponentLevelBuildParticleAdder>();
			view.PresentationPrefab = prefab;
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
