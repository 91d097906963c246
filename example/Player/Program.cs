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
	/// Usage: Player [game|worldgenerator|terrain|pawn] [--frames N] [the program's own options...]; the game's scene
	/// holds a command executor when the command line names a command (-command NAME -commandArguments key=value ...).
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
					"Cyrotor.Framework.Networking.NetworkingManager",
					"Cyrotor.Framework.Matchmaking.MatchmakingManager",
					"Cyrotor.Framework.Localization.LocalizationManager",
					"Cyrotor.Framework.Input.ActionMapper",
					"Cyrotor.Framework.Presentation.MouseCursorManager",
					"Cyrotor.Wwise.Audio.AudioManager",
					"Cyrotor.Steamworks.DigitalDistribution.SteamworksDigitalDistributionClient",
					"Cyrotor.Framework.StateShare.StateShareTransactionManager",
					"Cyrotor.Mercury.UI.Magnification.VirtualScreenController",
					"Cyrotor.Mercury.SplashScreen",
					"Cyrotor.Mercury.UI.MercuryDisplaySettingsManager",
				}
			},
			{ "worldgenerator", new[] { "Cyrotor.Mercury.WorldGeneratorApplication", "Cyrotor.Framework.Runtime.RuntimeManager" } },
			{ "terrain", new[] { "ApplicationMercuryTerrain", "Cyrotor.Framework.Runtime.RuntimeManager", "Cyrotor.Mercury.Interactions.InteractionManager", "Cyrotor.Framework.Input.ActionMapper", "Cyrotor.Mercury.Presentation.Presentation" } },
			{ "pawn", new[] { "ApplicationPawnIntegration", "Cyrotor.Framework.Runtime.RuntimeManager" } },
		};

		/// <summary>
		/// What the scene holds under a manager: the view manager's views, the audio manager's audio modules.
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
			{
				"Cyrotor.Wwise.Audio.AudioManager", new[]
				{
					"Cyrotor.Mercury.Audio.BankAudioModule",
					"Cyrotor.Mercury.Audio.MercuryAudioModule",
					"Cyrotor.Mercury.Audio.MusicAudioModule",
					"Cyrotor.Mercury.Audio.ListenerPositioningAudioModule",
					"Cyrotor.Mercury.Audio.BiomeAudioModule",
					"Cyrotor.Mercury.Audio.TerrainAudioModule",
					"Cyrotor.Mercury.Audio.CityAudioModule",
					"Cyrotor.Mercury.Audio.UnitAudioModule",
					"Cyrotor.Mercury.Audio.UnitVoiceAudioModule",
					"Cyrotor.Mercury.Audio.BattleAudioModule",
					"Cyrotor.Mercury.Audio.PingAudioModule",
				}
			},
		};

		/// <summary>
		/// What the terrain viewer's presentation holds of the presentation prefab: the controllers that present a map with
		/// no game (its world and its camera) and the scene objects that they wait for.
		/// </summary>
		public static readonly string[] TerrainPresentation = { "PresentationCoroutineController", "PresentationWorldController", "PresentationCameraController", "CameraGraphicService", "ProceduralTerrainRenderer", "RenderFeatureProvider" };

		/// <summary>
		/// The presentation prefab that the in-game view instantiates: a
		/// presentation with, as children, the controllers that it starts, each with the scene objects that the controller
		/// looks up under it, and the scene objects that the controllers wait for.
		/// </summary>
		public static readonly KeyValuePair<string, string[]>[] PresentationPrefab =
		{
			new KeyValuePair<string, string[]>("PresentationCoroutineController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationStartupController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerrainController", new[] { "TileInfoToConstHexBufferProvider" }),
			new KeyValuePair<string, string[]>("PresentationWorldController", new string[0]),
			new KeyValuePair<string, string[]>("PresentationCameraController", new[] { "PresentationCameraMover", "UnityPickableZone" }),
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
			new KeyValuePair<string, string[]>("FxManager", new[] { "FxComponentShurikenNewParticleAdder", "FxComponentBlobHgFxAnchorDataBuffer", "FxComponentLevelBuildParticleAdder", "PresentationEntityFeedbackManager", "PresentationProjectileManager" }),
			new KeyValuePair<string, string[]>("RenderFeatureProvider", new string[0]),
			new KeyValuePair<string, string[]>("WorldLabelRenderer", new string[0]),
			new KeyValuePair<string, string[]>("PresentationTerritoryLabels", new string[0]),
			new KeyValuePair<string, string[]>("MercuryLight", new string[0]),
			new KeyValuePair<string, string[]>("PollutionPostProcessVolumes", new string[0]),
		};

		/// <summary>
		/// The theaters that the avatar manager's depiction director holds (the renderer's avatar scenes that the code
		/// names: the diplomacy, out-game and portrait ones).
		/// </summary>
		public static readonly string[] AvatarTheaters =
		{
			"Default",
			"Outgame",
			"Default portrait",
		};

		/// <summary>
		/// The game's UI scene: the windows manager, and its groups in their order, each with the windows that the
		/// code looks up in it.
		/// </summary>
		public static readonly KeyValuePair<string, string[]>[] UIScene =
		{
			new KeyValuePair<string, string[]>("InGameBackgroundGroup", new[]
			{
				"BlackBarsWindow",
				"ArmyEvolvingSequenceWindow",
			}),
			new KeyValuePair<string, string[]>("InGamePinsGroup", new[]
			{
				"ModeBackgroundWindow",
				"PinsWindow",
			}),
			new KeyValuePair<string, string[]>("InGameSelectionGroup", new[]
			{
				"BattleScreen",
				"MinorFactionScreen",
				"BombardPreviewScreen",
				"DiplomaticBanner",
				"CultureInfluenceBombWindow",
				"SettlementScreen",
				"ArmyScreen",
				"SquadronScreen",
				"BattleArmyScreen",
				"BattleAftermathScreen",
				"BombardmentAftermathScreen",
				"DiplomaticScreen",
			}),
			new KeyValuePair<string, string[]>("InGameFullscreenGroup", new[]
			{
				"ScenarioEndGameScreen",
				"EndGameWindow",
			}),
			new KeyValuePair<string, string[]>("InGameOverlaysGroup", new[]
			{
				"CivicsScreen",
				"EmpireBanner",
				"ControlBanner",
				"ControlBannerReligionPopup",
				"ControlBannerSocietyPopup",
				"ControlBannerTechnologyPopup",
				"EmpireScreen",
				"EndTurnWindow",
				"MandatoryBanner",
				"NotificationBanner",
				"ReligionTenetsScreen",
				"TechnologyScreen",
				"ToastBanner",
				"InGameOptionsWindow",
				"AllSettlementsWindow",
				"ReligionChoiceWindow",
				"AllMilitaryForcesWindow",
				"ArtificialWondersWindow",
				"MenuBanner",
				"ManagementBanner",
				"AffinitiesBanner",
				"EraStarCompletionBanner",
				"UserInstructionWindow",
				"MouseMarkersWindow",
				"TerrainTooltipHolderWindow",
				"DragDropWindow",
				"CreateReligionWindow",
				"EndOfStateShareWindow",
				"FactionEvolutionImmersiveWindow",
				"NarrativeWindow",
				"NotificationImmersiveWindow",
				"RevolutionImmersiveWindow",
				"StateShareTutorialWindow",
				"UnlockedFactionEvolutionImmersiveWindow",
				"TutorialWindow",
			}),
			new KeyValuePair<string, string[]>("OutGameScreensGroup", new[]
			{
				"MainMenuScreen",
				"FTUXScreen",
				"FullScreenAvatarWindow",
				"G2GConnectionScreen",
				"ScenariosMenuScreen",
				"ProfileScreen",
				"DownloadableContentScreen",
				"CommunityScreen",
				"CreditsScreen",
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
				"ControllableVideoWindow",
			}),
			new KeyValuePair<string, string[]>("SystemOverlaysGroup", new[]
			{
				"BrowserModalWindow",
				"HelpLayerScreen",
				"MagnifyingToggleWindow",
				"MercuryTooltipWindow",
				"WatermarkWindow",
				"ChatWindow",
				"NarratorSubtitleWindow",
			}),
		};

		/// <summary>
		/// The pin that each pins subset's prefab holds (the subset's type, then its pin component's type).
		/// </summary>
		public static readonly KeyValuePair<string, string>[] PinPrefabs =
		{
			new KeyValuePair<string, string>("AffinityActionDepositInvestmentPinSubset", "AffinityActionDepositInvestmentPin"),
			new KeyValuePair<string, string>("AffinityStealTerritoryPinSubset", "AffinityStealTerritoryPin"),
			new KeyValuePair<string, string>("AffinityStealTerritoryPreviewPinSubset", "AffinityStealTerritoryPreviewPin"),
			new KeyValuePair<string, string>("ArmyPinsSubset", "ArmyPin"),
			new KeyValuePair<string, string>("SquadronPinsSubset", "SquadronPin"),
			new KeyValuePair<string, string>("AvailableRansackPinsSubset", "AvailableRansackPin"),
			new KeyValuePair<string, string>("RansackPinsSubset", "RansackPin"),
			new KeyValuePair<string, string>("BattleUnitPinsSubset", "BattleUnitPin"),
			new KeyValuePair<string, string>("BombardmentBattleUnitPinsSubset", "BattleUnitPin"),
			new KeyValuePair<string, string>("BattleCapturePointPinsSubset", "BattleCapturePointPin"),
			new KeyValuePair<string, string>("BattlePinsSubset", "BattlePin"),
			new KeyValuePair<string, string>("BattleAftermathPinsSubset", "BattleAftermathPin"),
			new KeyValuePair<string, string>("ParticipantPinsSubset", "ParticipantPin"),
			new KeyValuePair<string, string>("BattlePreviewPinsSubset", "BattlePreviewPin"),
			new KeyValuePair<string, string>("BombardmentAftermathPinsSubset", "BombardmentAftermathPin"),
			new KeyValuePair<string, string>("TradeRoadDepositPinsSubset", "TradeRoadDepositPin"),
			new KeyValuePair<string, string>("TradeRoadDistrictNodePinsSubset", "TradeRoadDistrictNodePin"),
			new KeyValuePair<string, string>("DiplomaticGrievancePinsSubset", "DiplomaticGrievancePin"),
			new KeyValuePair<string, string>("DiplomaticDemandPinsSubset", "DiplomaticDemandPin"),
			new KeyValuePair<string, string>("PingPinsSubset", "PingPin"),
			new KeyValuePair<string, string>("NarrativePinsSubset", "NarrativePin"),
			new KeyValuePair<string, string>("ReligionInfluencePinsSubset", "ReligionInfluencePin"),
			new KeyValuePair<string, string>("ReligionInfluenceStrengthPinsSubset", "ReligionInfluenceStrengthPin"),
			new KeyValuePair<string, string>("HolySitePinsSubset", "HolySitePin"),
			new KeyValuePair<string, string>("CultureInfluencePinsSubset", "CultureInfluencePin"),
			new KeyValuePair<string, string>("CultureInfluenceStrengthPinsSubset", "CultureInfluenceStrengthPin"),
			new KeyValuePair<string, string>("CulturePointOfInterestPinsSubset", "CulturePointOfInterestPin"),
			new KeyValuePair<string, string>("CityPinsSubset", "CityPin"),
			new KeyValuePair<string, string>("MinorCityPinsSubset", "MinorCityPin"),
			new KeyValuePair<string, string>("CampPinsSubset", "CampPin"),
			new KeyValuePair<string, string>("SettlementPlacementPinsSubset", "PlacementPin"),
			new KeyValuePair<string, string>("DistrictPlacementPinsSubset", "PlacementPin"),
			new KeyValuePair<string, string>("UnitSpawnPointPinsSubset", "UnitSpawnPointPin"),
			new KeyValuePair<string, string>("MinorFactionSpawnPointPinsSubset", "MinorFactionSpawnPointPin"),
			new KeyValuePair<string, string>("EmpireWideConstructionPinsSubset", "EmpireWideConstructionPin"),
			new KeyValuePair<string, string>("AvailableCutForestPinsSubset", "AvailableCutForestPin"),
			new KeyValuePair<string, string>("AdministrativeCenterPinsSubset", "AdministrativeCenterPin"),
			new KeyValuePair<string, string>("RoundhousePinsSubset", "AdministrativeCenterPin"),
			new KeyValuePair<string, string>("ResourceDepositPinSubset", "ResourceDepositPin"),
			new KeyValuePair<string, string>("CollectableCuriosityPinsSubset", "CollectableCuriosityPin"),
			new KeyValuePair<string, string>("CollectedCuriosityPinsSubset", "CollectedCuriosityPin"),
			new KeyValuePair<string, string>("NaturalWonderPinsSubset", "NaturalWonderPin"),
		};

		/// <summary>
		/// What some windows of the UI scene hold beyond a blank prefab: the sub-parts that their code looks for.
		/// </summary>
		public static readonly Dictionary<string, Action<Component>> WindowParts = new Dictionary<string, Action<Component>>
		{
			{ "SystemSettingsScreen", Program.BuildSystemSettingsScreen },
			{ "ProfileScreen", Program.BuildProfileScreen },
			{ "FTUXScreen", Program.BuildFTUXScreen },
			{ "DownloadableContentScreen", Program.BuildDownloadableContentScreen },
			{ "LobbyScreen", Program.BuildLobbyScreen },
			{ "CommunityScreen", Program.BuildCommunityScreen },
			{ "G2GConnectionScreen", Program.BuildG2GConnectionScreen },
			{ "CreditsScreen", Program.BuildCreditsScreen },
			{ "TutorialVideosScreen", Program.BuildTutorialVideosScreen },
			{ "ScenariosMenuScreen", Program.BuildScenariosMenuScreen },
			{ "PinsWindow", Program.BuildPinsWindow },
			{ "SettlementScreen", Program.BuildSettlementScreen },
			{ "BattleScreen", Program.BuildStrengthGauges },
			{ "BombardPreviewScreen", Program.BuildStrengthGauges },
			{ "ArmyScreen", window => Program.AddUnder<Cyrotor.Mercury.UI.ArmyScreen_UnitManagementPanel>(window, typeof(Cyrotor.Mercury.UI.UnitManagementPanel_UnitStats), typeof(Cyrotor.Mercury.UI.ArmyScreen_UnitActions)) },
			{ "BattleArmyScreen", window => { Program.AddUnder<Cyrotor.Mercury.UI.BattleArmyScreen_BattleUnitManagementPanel>(window, typeof(Cyrotor.Mercury.UI.UnitManagementPanel_BattleUnitStats)); Program.AddUnder<Cyrotor.Mercury.UI.BattleArmyScreen_ExternalSupportUnitManagementPanel>(window, typeof(Cyrotor.Mercury.UI.UnitManagementPanel_BattleExternalUnitStats)); Program.SetLines<Cyrotor.Mercury.UI.BattleArmyScreen_InBattlePanel>(window, "battleUnitItemsTable", 4); } },
			{ "BombardmentAftermathScreen", window => { Program.SetPrefab<Cyrotor.Mercury.UI.BombardmentAftermathScreen_BreakdownGroup_Units>(window, "itemPrefab", typeof(Cyrotor.Mercury.UI.AftermathBreakdownItem)); Program.SetPrefab<Cyrotor.Mercury.UI.BombardmentAftermathScreen_BreakdownGroup_Extensions>(window, "itemPrefab", typeof(Cyrotor.Mercury.UI.AftermathBreakdownItem)); Program.SetPrefab<Cyrotor.Mercury.UI.BombardmentAftermathScreen_BreakdownGroup_TradeRoads>(window, "itemPrefab", typeof(Cyrotor.Mercury.UI.BombardmentAftermathScreen_TradeRoadItem)); } },
			{ "SquadronScreen", window => Program.AddUnder<Cyrotor.Mercury.UI.SquadronScreen_UnitManagementPanel>(window, typeof(Cyrotor.Mercury.UI.UnitManagementPanel_UnitStats), typeof(Cyrotor.Mercury.UI.SquadronScreen_UnitActions)) },
			{ "ReligionTenetsScreen", Program.BuildReligionTenetsScreen },
			{ "CivicsScreen", window => Program.SetField(window.GetComponentInChildren<Cyrotor.Mercury.UI.CivicsChoicePanel>(true), "choicePrefab", ((Component)Resources.Load("CivicsChoicePanel_Choice", typeof(Cyrotor.Mercury.UI.CivicsChoicePanel_Choice))).transform) },
			{ "EmpireScreen", Program.BuildEmpireScreen },
			{ "EmpireBanner", window => ((Cyrotor.UI.UIComponent)window).Stamp.Key = new Cyrotor.StaticString("EmpireBanner") },
			{ "EndGameWindow", Program.BuildEndGameWindow },
			{ "AllMilitaryForcesWindow", window => Program.SetLines<Cyrotor.Mercury.UI.AllMilitaryForcesWindow_MilitaryForceItem>(window, "unitItemsTable", 4) },
			{ "BattleAftermathScreen", Program.BuildBattleAftermathScreen },
			{ "DiplomaticScreen", Program.BuildDiplomaticScreen },
			{ "EndTurnWindow", window => ((Component)Program.GetField(window, "syncLight")).gameObject.AddComponent<Cyrotor.Mercury.UI.SquircleButton>() },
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
			return PlayerLoopDriver.QuitRequested ? PlayerLoopDriver.ExitCode : 0;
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
					UnityEngine.Object.Instantiate(Program.BuildPresentationPrefab(Program.TerrainPresentation), application.transform).name = "Presentation";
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
				Program.BuildEntityPrefabs();
				Component uiManager = application.GetComponentInChildren(findType("Cyrotor.Mercury.UI.UIManager"), true);
				uiManager.GetType().GetField("loadingScreenPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(uiManager, ((Component)Resources.Load("LoadingScreen", findType("Cyrotor.Mercury.LoadingScreen"))).transform);
				// The battle audio module's switch of each battle state: confirmation, deployment, three rounds, victory, defeat.
				Program.SetField(application.GetComponentInChildren<Cyrotor.Mercury.Audio.BattleAudioModule>(true), "battleStateSwitches", Enumerable.Range(0, 7).Select(state => new Cyrotor.Wwise.Audio.AudioSwitchHandleReference()).ToArray());
				// The audio scale manager sends each group's bracket through its parameter: a blank handle.
				Program.SetField(application.GetComponentInChildren<Cyrotor.Mercury.Audio.AudioScaleManager>(true), "audioScaleRTPC", new Cyrotor.Wwise.Audio.AudioGameParameterHandleReference { Value = ScriptableObject.CreateInstance<Cyrotor.Wwise.Audio.AudioGameParameterHandle>() });
				Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector depictionDirector = application.GetComponentInChildren<Cyrotor.Mercury.Avatar.AvatarManager>(true).DepictionDirector;
				foreach (string theater in Program.AvatarTheaters)
				{
					depictionDirector.TheaterTable().Add(theater, new Cyrotor.Mercury.Terrain.Avatar.AvatarTheater { Name = theater });
				}

				// No music is here: the music module's ambiance playlist holds a blank soundscape of the data's eras, which it picks by the empire's era.
				Newtonsoft.Json.Linq.JArray eras = Newtonsoft.Json.Linq.JArray.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Datatables", "Cyrotor.Mercury.Data.Simulation.EraDefinition.json")));
				var soundscape = ScriptableObject.CreateInstance<Cyrotor.Wwise.Audio.AudioEventHandle>();
				soundscape.Tags.AddRange(new[] { "Soundscape" }.Concat(eras.Select(era => (string)era["Name"])));
				// The game's audio module sets the state of the local empire's era: a blank state for each era of the data, by era index.
				Program.SetField(application.GetComponentInChildren<Cyrotor.Mercury.Audio.MercuryAudioModule>(true), "eraStates", eras.OrderBy(era => (int)era["EraIndex"]).Select(era => new Cyrotor.Wwise.Audio.AudioStateHandleReference { Value = ScriptableObject.CreateInstance<Cyrotor.Wwise.Audio.AudioStateHandle>() }).ToArray());
				Component music = application.GetComponentInChildren(findType("Cyrotor.Mercury.Audio.MusicAudioModule"), true);
				music.GetType().GetField("AmbiancePlaylistReferences", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(music, new[] { new Cyrotor.Wwise.Audio.AudioEventHandleReference { Value = soundscape } });
				PlayerLoopDriver.SceneBuilder = sceneName => Program.BuildUIScene(assemblies[0], sceneName);
				Program.BuildMapEditorPresentation(application.GetComponentInChildren<Cyrotor.Mercury.Presentation.MapEditorView>(true));
				Cyrotor.Mercury.Automation.ArgumentParser argumentParser = new Cyrotor.Mercury.Automation.ArgumentParser();
				string command = argumentParser.FindCommand("command");
				if (command != null)
				{
					new GameObject("CommandExecutor").AddComponent<Cyrotor.Mercury.Automation.CommandExecutor>().Initialize(command, argumentParser.FindArguments("command"), true);
				}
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
					Component instance = Program.InstantiateBlank(findType(window), groupObject.transform);
					if (Program.WindowParts.TryGetValue(window, out Action<Component> buildParts))
					{
						buildParts(instance);
					}
				}
			}

			root.SetActive(true);
		}

		/// <summary>
		/// The settings screen: a panel for each settings group, drawing its items from the screen's pool, whose prefabs
		/// hold the items; and in the toggles table, a toggle with its title for each panel, in the panels' order (the
		/// device toggles among them).
		/// </summary>
		private static void BuildSystemSettingsScreen(Component window)
		{
			Type[] groups =
			{
				typeof(Cyrotor.Mercury.UI.GameplaySettingsGroup),
				typeof(Cyrotor.Mercury.UI.DisplaySettingsGroup),
				typeof(Cyrotor.Mercury.UI.AudioSettingsGroup),
				typeof(Cyrotor.Mercury.UI.InterfaceSettingsGroup),
				typeof(Cyrotor.Mercury.UI.AccessibilitySettingsGroup),
				typeof(Cyrotor.Mercury.UI.ControlsSettingsGroup),
				typeof(Cyrotor.Mercury.UI.MouseKeyboardSettingsGroup),
				typeof(Cyrotor.Mercury.UI.GamepadSettingsGroup),
				typeof(Cyrotor.Mercury.UI.TouchSettingsGroup),
			};
			var pool = (Cyrotor.Mercury.UI.SettingItemsPool)Program.GetField(window, "settingItemsPool");
			var panels = (List<Cyrotor.Mercury.UI.SettingsPanel>)Program.GetField(window, "settingsPanels");
			Transform toggles = ((Component)Program.GetField(window, "settingsPanelTogglesTable")).transform;
			foreach (Type group in groups)
			{
				var panel = (Cyrotor.Mercury.UI.SettingsPanel)Program.InstantiateBlank(group, window.transform);
				Program.SetField(panel, "settingItemsPool", pool);
				panels.Add(panel);
				Component toggle = Program.InstantiateBlank(typeof(Cyrotor.UI.Interactables.UIToggle), toggles);
				toggle.name = group.Name + "Toggle";
				Program.AddChild(toggle.transform, "Title").gameObject.AddComponent<Cyrotor.UI.Renderers.UILabel>().Text = "%SystemSetting" + panel.SettingCategoryName + "Title";
				string deviceToggle = char.ToLowerInvariant(group.Name[0]) + group.Name.Substring(1).Replace("SettingsGroup", "SettingToggle");
				if (deviceToggle == "mouseKeyboardSettingToggle" || deviceToggle == "gamepadSettingToggle" || deviceToggle == "touchSettingToggle")
				{
					Program.SetField(window, deviceToggle, toggle);
				}
			}

			foreach (string item in new[] { "SettingToggle", "SettingSlider", "SettingDropList", "SettingButton", "SettingCaptionedImage", "SettingMouseKeyboardBinder", "SettingGamepadBinder" })
			{
				Type type = typeof(Cyrotor.Mercury.UI.SettingItem).Assembly.GetType("Cyrotor.Mercury.UI." + item);
				Program.SetField(pool, char.ToLowerInvariant(item[0]) + item.Substring(1) + "Prefab", ((Component)Resources.Load(item, type)).transform);
			}
		}

		/// <summary>
		/// The profile screen's overview panel (the avatar image sits in a frame beside the panel's description), avatar
		/// editor, and persona panel (an archetype card has a toggle for each value, left, centre and right).
		/// </summary>
		private static void BuildProfileScreen(Component window)
		{
			Component overview = ((Cyrotor.UI.PrefabReference)Program.GetField(window, "overviewPanelPrefab")).Transform.GetComponent<Cyrotor.Mercury.UI.ProfileOverviewPanel>();
			Transform avatarImage = ((Component)Program.GetField(overview, "avatarImage")).transform;
			Transform frame = Program.AddChild(overview.transform, "AvatarFrame");
			avatarImage.SetParent(frame);
			Program.AddChild(overview.transform, "Description");
			Program.BuildAvatarEditorPanel((Cyrotor.UI.PrefabReference)Program.GetField(window, "avatarEditorPanelPrefab"));
			Component personaPanel = ((Cyrotor.UI.PrefabReference)Program.GetField(window, "personaPanelPrefab")).Transform.GetComponent<Cyrotor.Mercury.UI.ProfilePersonaPanel>();
			Transform archetypeToggles = ((Component)Program.GetField(Program.GetField(personaPanel, "archetypeCardSample"), "archetypeTogglesTable")).transform;
			foreach (string value in new[] { "Left", "Center", "Right" })
			{
				Program.AddChild(archetypeToggles, value).gameObject.AddComponent<Cyrotor.UI.Interactables.UIToggle>();
			}
		}

		/// <summary>
		/// The first-time screen's avatar panel: its avatar editor.
		/// </summary>
		private static void BuildFTUXScreen(Component window)
		{
			Program.BuildAvatarEditorPanel((Cyrotor.UI.PrefabReference)Program.GetField(Program.GetField(window, "avatarPanel"), "avatarEditorPanelPrefab"));
		}

		/// <summary>
		/// The avatar editor panel's prefab: its tab, setting group and preset prefabs hold their components.
		/// </summary>
		private static void BuildAvatarEditorPanel(Cyrotor.UI.PrefabReference prefab)
		{
			Component editor = prefab.Transform.GetComponent<Cyrotor.Mercury.UI.ProfileScreenAvatarEditorPanel>();
			Program.SetField(editor, "tabTogglePrefab", Resources.Load<Cyrotor.Mercury.UI.AvatarEditorTabToggle>("AvatarEditorTabToggle").transform);
			Program.SetField(editor, "settingGroupPrefab", Resources.Load<Cyrotor.Mercury.UI.AvatarEditorSettingItemGroup>("AvatarEditorSettingItemGroup").transform);
			Program.SetField(editor, "presetPrefab", Resources.Load<Cyrotor.Mercury.UI.AvatarEditorPresetToggle>("AvatarEditorPresetToggle").transform);
		}

		/// <summary>
		/// The downloadable content list's item: its expanding part has its show and hide animators, its read-more toggle its
		/// label.
		/// </summary>
		private static void BuildDownloadableContentScreen(Component window)
		{
			Component item = (Component)Program.GetField(Program.GetField(window, "list"), "dlcItemSample");
			var expandShowable = (Cyrotor.UI.Windows.UIShowable)Program.GetField(item, "expandShowable");
			expandShowable.ShowAnimator = expandShowable.gameObject.AddComponent<Cyrotor.UI.Animations.Scene.UIAnimatorComponent>();
			expandShowable.HideAnimator = expandShowable.gameObject.AddComponent<Cyrotor.UI.Animations.Scene.UIAnimatorComponent>();
			((Component)Program.GetField(item, "expandNotesToggle")).gameObject.AddComponent<Cyrotor.UI.Renderers.UILabel>();
		}

		/// <summary>
		/// The lobby screen: its slots panel instantiates its slot sample as a lobby slot (whose lock toggle has its
		/// background widget), its option panels their card sample as a game option card.
		/// </summary>
		private static void BuildLobbyScreen(Component window)
		{
			Cyrotor.Mercury.UI.LobbySlot lobbySlot = Resources.Load<Cyrotor.Mercury.UI.LobbySlot>("LobbySlot");
			((Component)Program.GetField(lobbySlot, "lockToggle")).gameObject.AddComponent<Cyrotor.Mercury.UI.SquircleBackgroundWidget>();
			foreach (Component panel in window.GetComponentsInChildren<Cyrotor.Mercury.UI.LobbyScreen_LobbySlotsPanel>(true))
			{
				Program.SetField(panel, "lobbySlotSample", lobbySlot.transform);
			}

			foreach (Component panel in window.GetComponentsInChildren<Cyrotor.Mercury.UI.LobbyScreen_GameOptionsPanel>(true))
			{
				Program.SetField(panel, "optionCardSample", Resources.Load<Cyrotor.Mercury.UI.GameOptionCard>("GameOptionCard").transform);
			}
		}

		/// <summary>
		/// The community screen's menus: the map editor menu in its list of menus, and its toggle under the toggles table.
		/// </summary>
		private static void BuildCommunityScreen(Component window)
		{
			((System.Collections.IList)Program.GetField(window, "menus")).Add(Program.InstantiateBlank(typeof(Cyrotor.Mercury.UI.MapEditorMenu), window.transform));
			Program.InstantiateBlank(typeof(Cyrotor.UI.Interactables.UIToggle), ((Component)Program.GetField(window, "menuTogglesTable")).transform);
		}

		/// <summary>
		/// The sign-in screen: its password field masks what is typed.
		/// </summary>
		private static void BuildG2GConnectionScreen(Component window)
		{
			((Cyrotor.UI.Interactables.UITextField)Program.GetField(window, "passwordTextField")).PasswordChar = '*';
		}

		/// <summary>
		/// The credits screen: its credits file, shipped beside the game's code.
		/// </summary>
		private static void BuildCreditsScreen(Component window)
		{
			Program.SetField(window, "creditsFile", new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "UI", "Credits.xml"))));
		}

		/// <summary>
		/// The tutorial videos screen: its item prefab.
		/// </summary>
		private static void BuildTutorialVideosScreen(Component window)
		{
			Program.SetField(window, "tutorialVideoItemSample", Resources.Load<Cyrotor.Mercury.UI.TutorialVideoItem>("TutorialVideoItem").transform);
		}

		/// <summary>
		/// The scenarios menu: its scenario group prefab.
		/// </summary>
		private static void BuildScenariosMenuScreen(Component window)
		{
			Program.SetField(window, "scenarioCardsGroupPrefab", Resources.Load<Cyrotor.Mercury.UI.ScenarioCardsGroup>("ScenarioCardsGroup").transform);
		}

		/// <summary>
		/// The pins window's subsets: each subset's prefab holds its pin (a prefab reference, or the prefab's transform
		/// for the subsets that keep one).
		/// </summary>
		private static void BuildPinsWindow(Component window)
		{
			Type[] components = window.GetType().Assembly.GetTypes().Where(type => typeof(Component).IsAssignableFrom(type)).ToArray();
			foreach (System.Reflection.FieldInfo field in window.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
			{
				object subset = field.GetValue(window);
				if (!(subset is Cyrotor.Mercury.UI.IPinsSubset))
				{
					continue;
				}

				string pinName = Program.PinPrefabs.First(pair => pair.Key == subset.GetType().Name).Value;
				Type pin = components.First(type => type.Name == pinName);
				if (subset is Cyrotor.Mercury.UI.PinsSubset)
				{
					Program.SetField(subset, "pinPrefabReference", Program.PrefabReferenceTo(pin));
				}
				else
				{
					Program.SetField(subset, "pinPrefab", ((Component)Resources.Load(pinName, pin)).transform);
				}
			}
		}

		/// <summary>
		/// The settlement screen's constructible filters: each drop list has its items table, and its current item is a filter item;
		/// the header's detail items (population, fortification, extensions, territories) sit in its details layout.
		/// </summary>
		private static void BuildSettlementScreen(Component window)
		{
			foreach (Cyrotor.Mercury.UI.SettlementScreen_HeaderPanel header in window.GetComponentsInChildren<Cyrotor.Mercury.UI.SettlementScreen_HeaderPanel>(true))
			{
				foreach (string item in new[] { "populationItem", "fortificationItem", "extensionsItem", "territoriesItem" })
				{
					((Component)Program.GetField(header, item)).transform.SetParent(((Component)Program.GetField(header, "detailItemsLayout")).transform);
				}
			}

			foreach (Component panel in window.GetComponentsInChildren<Cyrotor.Mercury.UI.SettlementScreen_AvailableConstructionsPanel>(true).Cast<Component>().Concat(window.GetComponentsInChildren<Cyrotor.Mercury.UI.SettlementScreen_CompletedConstructiblesPanel>(true)))
			{
				var dropList = (Cyrotor.UI.Interactables.UIDropList)Program.GetField(panel, "constructibleFiltersDroplist");
				dropList.CurrentItem = Program.InstantiateBlank(typeof(Cyrotor.Mercury.UI.ConstructibleCategoryFilterItem), dropList.transform).GetComponent<Cyrotor.UI.UITransform>();
				dropList.ItemsTable = (Cyrotor.UI.Layouts.UITable1D)Program.InstantiateBlank(typeof(Cyrotor.UI.Layouts.UITable1D), dropList.transform);
			}
		}

		/// <summary>
		/// The diplomatic screen: the crisis groups catch the mouse; the relations panel's next-state picto sits in a group of its
		/// own, which the panel shows while a treaty is in progress.
		/// </summary>
		private static void BuildDiplomaticScreen(Component window)
		{
			Program.AddUnder<Cyrotor.Mercury.UI.DiplomaticCrisisPanel_CrisisGroup>(window, typeof(Cyrotor.Mercury.UI.Windows.WindowMouseCatcher));
			foreach (Cyrotor.Mercury.UI.DiplomaticRelationsPanel panel in window.GetComponentsInChildren<Cyrotor.Mercury.UI.DiplomaticRelationsPanel>(true))
			{
				((Component)Program.GetField(panel, "nextStatePicto")).transform.SetParent(Program.AddChild(panel.transform, "NextState"));
			}
		}

		/// <summary>
		/// The empire screen: its era selector's title group holds the title label; the next faction choice panel's bullet
		/// has its tooltip.
		/// </summary>
		private static void BuildEmpireScreen(Component window)
		{
			Program.InstantiateBlank(typeof(Cyrotor.UI.Renderers.UILabel), ((Component)Program.GetField(window.GetComponentInChildren<Cyrotor.Mercury.UI.EmpireScreen_EraSelector>(true), "currentTitleGroup")).transform);
			Component choice = ((Cyrotor.UI.PrefabReference)Program.GetField(window, "nextFactionChoicePanelPrefab")).Transform.GetComponent<Cyrotor.Mercury.UI.NextFactionChoicePanel>();
			((Component)Program.GetField(choice, "bulletSample")).gameObject.AddComponent<Cyrotor.UI.Interactables.UITooltip>();
		}

		/// <summary>
		/// The end game window: its logo animation ends with its 'End' event; the podium's artwork groups' show animations
		/// reveal the places from the last to the first; the podium's place has a portrait effect renderer for each of the
		/// three ranks under its portrait effects' transform, and its show animation plays its fame and portrait effects; the avatar
		/// presentation's show and hide animations of an empire and of an era each end with their end event.
		/// </summary>
		private static void BuildEndGameWindow(Component window)
		{
			Component presentation = ((Cyrotor.UI.PrefabReference)Program.GetField(window, "avatarPresentationPrefab")).Transform.GetComponent<Cyrotor.Mercury.UI.EndGameAvatarPresentationPanel>();
			foreach (string animation in new[] { "showPlayerAnimation", "hidePlayerAnimation", "showEraAnimation", "hideEraAnimation" })
			{
				Program.SetField(Program.GetField(presentation, animation), "events", new List<Cyrotor.StaticString> { new Cyrotor.StaticString(char.ToUpperInvariant(animation[0]) + animation.Substring(1).Replace("Animation", "_End")) });
			}

			Program.SetField(Program.GetField(window, "hideLogoAnimation"), "events", new List<Cyrotor.StaticString> { new Cyrotor.StaticString("End") });
			Component podium = ((Cyrotor.UI.PrefabReference)Program.GetField(window, "podiumPrefab")).Transform.GetComponent<Cyrotor.Mercury.UI.EndGamePodiumPanel>();
			Program.SetField(((Cyrotor.UI.Windows.UIShowable)Program.GetField(podium, "artworkGroup3Players")).ShowAnimator, "events", new List<Cyrotor.StaticString> { new Cyrotor.StaticString("ShowPlayer3"), new Cyrotor.StaticString("ShowPlayer2"), new Cyrotor.StaticString("ShowPlayer1") });
			Program.SetField(((Cyrotor.UI.Windows.UIShowable)Program.GetField(podium, "artworkGroup2Players")).ShowAnimator, "events", new List<Cyrotor.StaticString> { new Cyrotor.StaticString("ShowPlayer2"), new Cyrotor.StaticString("ShowPlayer1") });
			var place = (Cyrotor.UI.Windows.UIShowable)Program.GetField(podium, "placeSample");
			Program.SetField(place.ShowAnimator, "events", new List<Cyrotor.StaticString> { new Cyrotor.StaticString("PlayPortraitFx"), new Cyrotor.StaticString("PlayFameFx") });
			Program.SetField(place, "portraitFxReferences", new Cyrotor.Framework.DatatableElementReference[3]);
			for (int rank = 0; rank < 3; rank++)
			{
				Program.InstantiateBlank(typeof(Cyrotor.Mercury.UI.UIFx.UIFxRenderer), ((Component)Program.GetField(place, "portraitFxTransform")).transform);
			}
		}

		/// <summary>
		/// The tenets screen's tier items: a tier's tenets table is as wide as a tenet item, one tenet a line.
		/// </summary>
		private static void BuildReligionTenetsScreen(Component window)
		{
			foreach (Cyrotor.Mercury.UI.ReligionTenetsScreen_TierItem tier in window.GetComponentsInChildren<Cyrotor.Mercury.UI.ReligionTenetsScreen_TierItem>(true))
			{
				((Cyrotor.UI.UIComponent)Program.GetField(tier, "tenetItemSample")).UITransform.Width = 1;
				((Cyrotor.UI.UIComponent)Program.GetField(tier, "tenetItemsTable")).UITransform.Width = 1;
			}
		}

		/// <summary>
		/// Puts blank prefabs of the parts that a panel of the window finds among its children under each such panel.
		/// </summary>
		private static void AddUnder<TPanel>(Component window, params Type[] parts) where TPanel : Component
		{
			foreach (TPanel panel in window.GetComponentsInChildren<TPanel>(true))
			{
				foreach (Type part in parts)
				{
					Program.InstantiateBlank(part, panel.transform);
				}
			}
		}

		/// <summary>
		/// Points a prefab reference field of each such part of the window at a blank prefab holding that component.
		/// </summary>
		private static void SetPrefab<TOwner>(Component window, string field, Type component) where TOwner : Component
		{
			foreach (TOwner owner in window.GetComponentsInChildren<TOwner>(true))
			{
				Program.SetField(owner, field, Program.PrefabReferenceTo(component));
			}
		}

		/// <summary>
		/// The battle aftermath screen's contender lists its participants from a participant item prefab, whose units table
		/// holds four units a line.
		/// </summary>
		private static void BuildBattleAftermathScreen(Component window)
		{
			Program.SetPrefab<Cyrotor.Mercury.UI.BattleAftermathScreen_Contender>(window, "aftermathParticipantItemPrefab", typeof(Cyrotor.Mercury.UI.BattleAftermathScreen_Contender_ParticipantItem));
			foreach (Cyrotor.Mercury.UI.BattleAftermathScreen_Contender contender in window.GetComponentsInChildren<Cyrotor.Mercury.UI.BattleAftermathScreen_Contender>(true))
			{
				Program.SetLines<Cyrotor.Mercury.UI.BattleAftermathScreen_Contender_ParticipantItem>(((Cyrotor.UI.PrefabReference)Program.GetField(contender, "aftermathParticipantItemPrefab")).Transform, "unitItemsTable", 4);
			}
		}

		/// <summary>
		/// The strength gauges of the window (the battle's, the bombard preview's) draw each side's bar as a squircle image.
		/// </summary>
		private static void BuildStrengthGauges(Component window)
		{
			foreach (Cyrotor.Mercury.UI.BattleScreen_StrengthGauge gauge in window.GetComponentsInChildren<Cyrotor.Mercury.UI.BattleScreen_StrengthGauge>(true))
			{
				Program.SetField(gauge, "leftGauge", Program.InstantiateBlank(typeof(Cyrotor.UI.Renderers.UISquircleImage), gauge.transform));
				Program.SetField(gauge, "rightGauge", Program.InstantiateBlank(typeof(Cyrotor.UI.Renderers.UISquircleImage), gauge.transform));
			}
		}

		/// <summary>
		/// Gives the table of each such part of the window its number of items a line.
		/// </summary>
		private static void SetLines<TOwner>(Component window, string table, int itemsPerLine) where TOwner : Component
		{
			foreach (TOwner owner in window.GetComponentsInChildren<TOwner>(true))
			{
				((Cyrotor.UI.Layouts.UITable2D)Program.GetField(owner, table)).FixedLinesCount = itemsPerLine;
			}
		}

		/// <summary>
		/// A prefab reference (with its GUID) to a blank prefab holding that component.
		/// </summary>
		private static Cyrotor.UI.PrefabReference PrefabReferenceTo(Type component)
		{
			var reference = new Cyrotor.UI.PrefabReference(((Component)Resources.Load(component.Name, component)).gameObject);
			Program.SetField(reference, "guid", Cyrotor.Framework.Guid.NewGuid());
			return reference;
		}

		/// <summary>
		/// Adds an empty UI object under the parent.
		/// </summary>
		private static Transform AddChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name, typeof(RectTransform), typeof(Cyrotor.UI.UITransform));
			child.transform.SetParent(parent);
			return child.transform;
		}

		/// <summary>
		/// Reads a serialized field of a scene object, as the engine's inspector does.
		/// </summary>
		private static object GetField(object target, string name)
		{
			return Program.SerializedField(target, name).GetValue(target);
		}

		/// <summary>
		/// Sets a serialized field of a scene object, as the engine does when it loads the object.
		/// </summary>
		private static void SetField(object target, string name, object value)
		{
			Program.SerializedField(target, name).SetValue(target, value);
		}

		/// <summary>
		/// Finds a field of the object's type or of its base types.
		/// </summary>
		private static System.Reflection.FieldInfo SerializedField(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}

			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>
		/// Builds the presentation prefab: blank prefabs of the presentation, its controllers and its scene objects, put
		/// together as the prefab holds them (only those named, where names are given); it stays out of the scene until it is
		/// instantiated.
		/// </summary>
		private static Cyrotor.Mercury.Presentation.Presentation BuildPresentationPrefab(string[] only = null)
		{
			Type[] components = typeof(Cyrotor.Mercury.Presentation.Presentation).Assembly.GetTypes().Concat(typeof(PlayerLoopDriver).Assembly.GetTypes()).Where(type => typeof(Component).IsAssignableFrom(type)).ToArray();
			Func<string, Component> loadBlank = name => (Component)Resources.Load(name, components.First(type => type.Name == name));
			var presentation = (Cyrotor.Mercury.Presentation.Presentation)loadBlank("Presentation");
			foreach (KeyValuePair<string, string[]> child in Program.PresentationPrefab.Where(entry => only == null || only.Contains(entry.Key)))
			{
				Component controller = loadBlank(child.Key);
				controller.transform.SetParent(presentation.transform, false);
				foreach (string sceneObject in child.Value)
				{
					loadBlank(sceneObject).transform.SetParent(controller.transform, false);
				}
			}

			// The camera mover names its profile (shipped as data).
			presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationCameraMover>(true).Profiles = new[] { new Cyrotor.Framework.Guid("34cb4e8146c8404fad0a738a8229ca00") };
			if (only != null)
			{
				return presentation;
			}

			// The path renderer names its settings asset, its icons atlas (shipped as data) and its output's material.
			var pathRenderer = presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationPathfindRenderingController>(true);
			Program.SetField(pathRenderer, "pathfindRenderingSettings", new Cyrotor.Framework.Guid(System.Guid.NewGuid()));
			Program.SetField(pathRenderer, "iconsAtlas", new Cyrotor.Framework.Guid("b20a1c4993d74b0397d78575278af66d"));
			var renderOutputs = (Array)Program.GetField(pathRenderer, "renderOutputs");
			object renderOutput = renderOutputs.GetValue(0);
			Program.SetField(renderOutput, "material", new Cyrotor.Framework.Guid(System.Guid.NewGuid()));
			renderOutputs.SetValue(renderOutput, 0);

			// The territory look settings hold one influence style a criterion.
			var territoryController = presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationTerritoryController>(true);
			Program.SetField(Program.GetField(territoryController, "visualSettings"), "territoryInfluenceStyles", new[] { Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle.DefaultValue });

			// The pawn manager sits on the camera that the pawns are culled against.
			presentation.GetComponentInChildren<Cyrotor.Graphics.CameraGraphicService>(true).gameObject.AddComponent<Cyrotor.Mercury.Animation.PawnManager>();

			// A pawn walks at its unit's speed whatever its turn.
			presentation.GetComponentInChildren<Cyrotor.Mercury.Presentation.PresentationChoreographyController>(true).SpeedMultiplierByDeltaAngle = AnimationCurve.Constant(0f, 180f, 1f);
			return presentation;
		}

		/// <summary>
		/// Builds the entity prefabs of the presentation's settings beyond their blanks: the pawn holds no main sub-pawn (the
		/// pawn takes the first of the sub-pawns it builds), the army and the battle unit carry their audio scale masters, with
		/// which their pawns' audio scale slaves register. The settings asset is loaded once a run; so are its prefabs built.
		/// </summary>
		private static void BuildEntityPrefabs()
		{
			var settings = Cyrotor.Mercury.Presentation.PresentationEntityFactoryControllerSettings.Instance;
			if (settings.PresentationArmyPrefab.GetComponent<Cyrotor.Mercury.Audio.ArmyAudioScaleMaster>() != null)
			{
				return;
			}

			UnityEngine.Object.DestroyImmediate(settings.PresentationPawnPrefab.MainSubPawn.gameObject);
			settings.PresentationPawnPrefab.MainSubPawn = null;
			settings.PresentationArmyPrefab.gameObject.AddComponent<Cyrotor.Mercury.Audio.ArmyAudioScaleMaster>();
			settings.PresentationBattleUnitPrefab.gameObject.AddComponent<Cyrotor.Mercury.Audio.BattleUnitAudioScaleMaster>();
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
