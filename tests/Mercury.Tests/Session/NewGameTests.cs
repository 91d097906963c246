using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Session
{
	using InGame = Mercury.Tests.Presentation.InGame;
	using Menus = Mercury.Tests.Menus.Menus;

	/// <summary>
	/// The way from the main menu into a game: the lobby, hosting a multiplayer game, and the launch.
	/// </summary>
	[Collection("Game")]
	public class NewGameTests
	{
		private readonly GameFixture game;

		public NewGameTests(GameFixture game)
		{
			this.game = game;
		}

		private static Cyrotor.Mercury.Session.Session Session
		{
			get
			{
				return (Cyrotor.Mercury.Session.Session)Services.GetService<ISessionService>().Session;
			}
		}

		/// <summary>
		/// The name of the runtime's current state.
		/// </summary>
		internal static string RuntimeStateName
		{
			get
			{
				return Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>().Runtime.FiniteStateMachine.CurrentState?.GetType().Name;
			}
		}

		/// <summary>
		/// New game shows the lobby; the world tab shows the world size cards and picking one sets the option for the
		/// session; the competitors tab shows one lobby slot per empire, and the next persona of an AI slot changes its
		/// persona; Start takes the game in game.
		/// </summary>
		[Fact]
		public void NewGameShowsTheLobbyWhereAnOptionAndASlotChangeThenStarts()
		{
			LobbyScreen lobby = NewGameTests.OpenLobby(this.game, "newGameButton");
			Assert.False(NewGameTests.Session.IsMultiplayerGame);

			Menus.Field<UIToggle>(lobby, "worldTabToggle").Click();
			GameFixture.RunFrames(2);
			GameOptionCard[] cards = Menus.Field<Component>(lobby, "worldOptionsPanel").GetComponentsInChildren<GameOptionCard>();
			Assert.Equal(new[] { "Small", "Normal" }, cards.Select(card => card.OptionStateValue));
			cards.First(card => card.OptionStateValue == "Small").Toggle.Click();
			GameFixture.RunFrames(2);
			Assert.Equal("Small", Services.GetService<IGameOptionsService>().GetOption(new StaticString("GameOption_WorldSize")).CurrentValue);
			Assert.Equal("Small", NewGameTests.Session.Metadata.GetMetadata("GameOption_WorldSize"));

			Menus.Field<UIToggle>(lobby, "competitorsTabToggle").Click();
			GameFixture.RunFrames(2);
			LobbySlot[] lobbySlots = lobby.GetComponentsInChildren<LobbySlot>().Where(lobbySlot => lobbySlot.Shown).ToArray();
			Assert.Equal(NewGameTests.Session.Slots.Count, lobbySlots.Length);
			Cyrotor.Mercury.Session.SessionSlot aiSlot = NewGameTests.Session.Slots[1];
			Assert.False(aiSlot.IsHuman);
			long persona = aiSlot.PersonaSummary.Key.UniqueIdentifier;
			Menus.Click(lobbySlots.First(lobbySlot => lobbySlot.SessionSlot == aiSlot), "nextPersonaButton");
			GameFixture.RunFrames(2);
			Assert.NotEqual(persona, aiSlot.PersonaSummary.Key.UniqueIdentifier);

			Menus.Click(lobby, "startButton");
			NewGameTests.PlayUntilInGame(InGame.NewGame());
		}

		/// <summary>
		/// The lobby's multiplayer toggle reopens its session as a multiplayer one, whose chat then shows, with a line the
		/// player writes; the lobby's main menu button, once confirmed, takes the game back to the main menu.
		/// </summary>
		[Fact]
		public void LobbyReturnsToTheMainMenu()
		{
			LobbyScreen lobby = NewGameTests.OpenLobby(this.game, "newGameButton");
			ChatWindow chat = Menus.Window<ChatWindow>();
			Assert.False(chat.Shown);
			Menus.Field<UIToggle>(Menus.Field<Component>(lobby, "sessionPanel"), "multiplayerToggle").Click();
			Assert.True(GameFixture.RunUntil(() => chat.Shown, 5));
			Assert.True(NewGameTests.Session.IsMultiplayerGame);
			UITextField chatTextField = Menus.Field<UITextField>(chat, "chatTextField");
			chatTextField.Type("Hello");
			chatTextField.Validate();
			GameFixture.RunFrames(2);
			Assert.Contains(chat.GetComponentsInChildren<ChatLine>(), line => Menus.Field<UILabel>(line, "messageLabel").Text == "Hello");

			Menus.Click(lobby, "mainMenuButton");
			Menus.Answer(MessageBox.Choice.Yes);
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 30));
		}

		/// <summary>
		/// Quick start takes the game in game without the lobby (the simulation's start played as it presents a new game),
		/// where every in-game window of the UI scene has started; the end turn window's sync light takes the no-error
		/// colour once the sandbox reports itself synchronized.
		/// </summary>
		[Fact]
		public void QuickStartReachesTheGame()
		{
			Mercury.Tests.InGameUI.Screens.Enter(this.game, Mercury.Tests.InGameUI.Screens.NewGame());
			Assert.True(GameFixture.RunUntil(() => NewGameTests.IsInGame, 10));
			System.Reflection.PropertyInfo started = typeof(GameWindow).GetProperty("PresentationStarted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			GameWindow[] windows = ((Component)Services.GetService<IWindowsService>()).GetComponentsInChildren<GameWindow>(true);
			Assert.NotEmpty(windows);
			Assert.Empty(windows.Where(window => !(bool)started.GetValue(window)).Select(window => window.GetType().Name));
			EndTurnWindow_SyncLight syncLight = Menus.Field<EndTurnWindow_SyncLight>(Menus.Window<EndTurnWindow>(), "syncLight");
			Assert.True(syncLight.Shown);
			SandboxSnapshot.Data sandbox = Snapshots.SandboxSnapshot.PresentationData;
			sandbox.NetworkSynchronizationStatus = NetworkSynchronizationStatus.Synchronized;
			Snapshots.SandboxSnapshot.SetPresentationData(sandbox);
			Assert.Equal(Menus.Field<Color>(syncLight, "noErrorColor"), Menus.Field<UIRoundImage>(syncLight, "lightImage").Color);
		}

		/// <summary>
		/// After Quick start, while the loading screen waits for the simulation's world, the presentation's controllers
		/// start with no exception (the game is restarted after).
		/// </summary>
		[Fact]
		public void BeforeTheWorldTheControllersStartWithNoException()
		{
			this.game.StartToMainMenu();
			PlayedSimulation.Stop();
			Assert.Empty(Menus.ExceptionsDuring(() =>
			{
				Menus.Click(Menus.Window<MainMenuScreen>(), "quickStartButton");
				Assert.True(GameFixture.RunUntil(() => LoadingScreen.Visible && Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController != null, 30));
				GameFixture.RunFrames(30);
			}));
			GameFixture.StartGame();
		}

		/// <summary>
		/// In game, the end turn window shows the turn's number, and its button posts the empire's ready order to the
		/// sandbox.
		/// </summary>
		[Fact]
		public void EndTurnPostsTheEmpireReadyOrder()
		{
			GameSnapshot.Data data = InGame.NewGame();
			data.LocalEmpireInfo.CanEndTurn = true;
			data.CurrentTurn = 7;
			NewGameTests.Launch(this.game, data);
			EndTurnWindow endTurnWindow = Menus.Window<EndTurnWindow>();
			Assert.True(GameFixture.RunUntil(() => endTurnWindow.Shown, 10));
			Assert.True(GameFixture.RunUntil(() => Menus.Field<UILabel>(endTurnWindow, "turnCountLabel").Text == "%EndTurnWindowTurnNumberFormat 7", 5));
			SandboxManager.PostedOrders.Clear();
			Menus.Click(endTurnWindow, "endTurnButton");
			Assert.Contains(SandboxManager.PostedOrders, order => order is OrderEmpireReady);
		}

		/// <summary>
		/// In game, when the simulation ends the game with the local empire's victory (its statistics presented), the end
		/// game window shows.
		/// </summary>
		[Fact]
		public void EndGameShowsTheEndGameWindow()
		{
			GameSnapshot.Data data = InGame.NewGame();
			NewGameTests.Launch(this.game, data);
			EndGameWindow endGameWindow = Menus.Window<EndGameWindow>();
			Assert.False(endGameWindow.Shown);
			GameStatisticsSnapshot.Data statistics = Snapshots.GameStatisticsSnapshot.PresentationData;
			statistics.EmpireStatistics = new[] { new EmpireStatistics() };
			statistics.MiscStatsPerEmpireIndex = new GameStatisticsSnapshot.MiscStats[1];
			Snapshots.GameStatisticsSnapshot.SetPresentationData(statistics);
			data.EmpireInfo[0].EmpireEndGameStatus = EmpireEndGameStatus.TechnoVictory;
			Snapshots.GameSnapshot.SetPresentationData(data);
			Assert.True(GameFixture.RunUntil(() => endGameWindow.Shown, 10));
		}

		/// <summary>
		/// After a quick start, the pause menu shows the game's seed, and its Save writes a save into the local storage
		/// folder, which its Load lists; back at the main menu, its Load lists the save too, with its name and turn, and
		/// loading it takes the game in game again, started from that save, with no exception logged from leaving the first
		/// game on.
		/// </summary>
		[Fact]
		public void SaveFromThePauseMenuIsListedAndLoadedByLoad()
		{
			GameSnapshot.Data data = Mercury.Tests.InGameUI.Screens.NewGame();
			data.CurrentTurn = 12;
			InGame.Start(this.game, data);
			PauseMenuModalWindow pauseMenu = Menus.Window<PauseMenuModalWindow>();
			LoadSavesScreen savesScreen = Menus.Window<LoadSavesScreen>();
			Menus.Click(Menus.Window<MenuBanner>(), "pauseMenuButton");
			Assert.True(GameFixture.RunUntil(() => pauseMenu.Shown, 5));
			string seed = Assert.IsType<SandboxStartSettings>(SandboxManager.StartSettings.SandboxStartSettings).WorldSeed.ToString();
			Assert.Contains(seed, Menus.Field<UILabel>(pauseMenu, "seedLabel").Text);
			Menus.Field<UIToggle>(pauseMenu, "saveToggle").Click();
			Assert.True(GameFixture.RunUntil(() => savesScreen.Shown, 5));
			UITextField saveNameTextField = Menus.Field<UITextField>(savesScreen, "saveNameTextField");
			saveNameTextField.Type(" NewGameTests");
			string title = saveNameTextField.Text;
			IStorageManagementService storage = Services.GetService<IStorageManagementService>();
			storage.DeleteStorageContainer(title);
			GameFixture.RunFrames(1);
			Menus.Click(savesScreen, "saveButton");
			Assert.True(GameFixture.RunUntil(() => new GameSaveMetadata(storage.GetStorageContainerInfo(title)).Title == title, 10));

			Menus.Click(Menus.Window<MenuBanner>(), "pauseMenuButton");
			Assert.True(GameFixture.RunUntil(() => pauseMenu.Shown, 5));
			Menus.Field<UIToggle>(pauseMenu, "loadToggle").Click();
			Assert.True(GameFixture.RunUntil(() => Listed() != null, 10));

			Assert.Empty(Menus.ExceptionsDuring(() =>
			{
				Menus.Click(pauseMenu, "quitToMainMenuButton");
				Menus.Answer(MessageBox.Choice.Ok);
				Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 30));
				Menus.Click(Menus.Window<MainMenuScreen>(), "loadButton");
				Assert.True(GameFixture.RunUntil(() => Listed() != null, 10));
				Assert.Equal("%GameSavesManualSaveTitleFormat " + title, Menus.Field<UILabel>(Listed(), "saveTitleLabel").Text);
				Assert.Equal("%GameSavesTurnLabelTitleFormat 12", Menus.Field<UILabel>(Listed(), "turnLabel").Text);
				Menus.Click(Listed(), "loadButton");
				Assert.True(GameFixture.RunUntil(() => NewGameTests.RuntimeStateName == "RuntimeState_Staging", 30), NewGameTests.RuntimeStateName);
				NewGameTests.PlayUntilInGame(Mercury.Tests.InGameUI.Screens.NewGame());
			}));
			Assert.Equal(title, Assert.IsType<GameSaveDescriptor>(SandboxManager.StartSettings.SandboxStartSettings).Title);
			storage.DeleteStorageContainer(title);

			// The save's item once the list shows it (the list stays hidden until every save is bound) with its load button.
			LoadSavesInfoItem Listed()
			{
				return savesScreen.GetComponentsInChildren<LoadSavesInfoItem>().FirstOrDefault(item => item.GameSave.StorageContainerInfo.Name == title && Menus.Field<UIButton>(item, "loadButton").IsInteractive);
			}
		}

		/// <summary>
		/// Multiplayer shows the join-game screen, which reports that no lobby can be listed or joined; its new game hosts
		/// a lobby on this machine, whose chat shows a line the player writes and the answer of a chat command.
		/// </summary>
		[Fact]
		public void MultiplayerHostsALobbyWithItsChat()
		{
			this.game.StartToMainMenu();
			Menus.Click(Menus.Window<MainMenuScreen>(), "multiplayerButton");
			JoinGameScreen joinGameScreen = Menus.Window<JoinGameScreen>();
			Assert.True(GameFixture.RunUntil(() => joinGameScreen.Shown, 10));
			Assert.True(Menus.Field<UIShowable>(joinGameScreen, "errorPanel").Shown);

			UITextField lobbyIdTextField = Menus.Field<UITextField>(joinGameScreen, "lobbyIdTextField");
			lobbyIdTextField.Type("0x0000000000000002");
			Menus.Click(joinGameScreen, "lobbyIdConnectButton");
			GameFixture.RunFrames(2);
			Assert.Equal("%JoinGameScreenInvalidLobbyTitle", Menus.Field<UILabel>(joinGameScreen, "errorMessage").Text);
			Assert.Equal("RuntimeState_OutGame", NewGameTests.RuntimeStateName);

			Menus.Click(joinGameScreen, "newGameButton");
			LobbyScreen lobby = Menus.Window<LobbyScreen>();
			Assert.True(GameFixture.RunUntil(() => lobby.Shown, 30));
			Assert.True(NewGameTests.Session.IsMultiplayerGame);
			Assert.Equal(NewGameTests.Session.LocalMember, NewGameTests.Session.Lobby.LobbyOwner);
			Assert.True(NewGameTests.Session.Slots[0].IsHuman);

			ChatWindow chat = Menus.Window<ChatWindow>();
			Assert.True(GameFixture.RunUntil(() => chat.Shown, 5));
			UITextField chatTextField = Menus.Field<UITextField>(chat, "chatTextField");
			chatTextField.Type("Hello");
			chatTextField.Validate();
			chatTextField.Type("/?");
			chatTextField.Validate();
			GameFixture.RunFrames(2);
			string[] lines = chat.GetComponentsInChildren<ChatLine>().Select(line => Menus.Field<UILabel>(line, "messageLabel").Text).ToArray();
			Assert.Contains("Hello", lines);
			Assert.Contains(lines, line => line.Contains("Command: /Whisper"));
		}

		/// <summary>
		/// Gets whether the game is in game: the runtime in its in-game state, the in-game view focused (its presentation
		/// started), the UI in its in-game state and the loading screen gone.
		/// </summary>
		internal static bool IsInGame
		{
			get
			{
				return NewGameTests.RuntimeStateName == "RuntimeState_InGame" && Services.GetService<IViewService>().View is InGameView view && view.IsFocused && Services.GetService<IUIService>().UIState == UIState.ReadyForInGame && !LoadingScreen.Visible;
			}
		}

		/// <summary>
		/// From the main menu, as the user: New game, then the lobby's Start; returns once the game is in game, with the
		/// simulation's start played as it fills the snapshots (see <see cref="PlayUntilInGame"/>).
		/// </summary>
		internal static void Launch(GameFixture game, GameSnapshot.Data data)
		{
			LobbyScreen lobby = NewGameTests.OpenLobby(game, "newGameButton");
			Menus.Click(lobby, "startButton");
			NewGameTests.PlayUntilInGame(data);
		}

		/// <summary>
		/// Runs the game until it is in game, the simulation's part played from now on (<see cref="PlayedSimulation"/>) with
		/// the game snapshot given.
		/// </summary>
		internal static void PlayUntilInGame(GameSnapshot.Data data, double seconds = 60)
		{
			PlayedSimulation.Play(data);
			Assert.True(GameFixture.RunUntil(() => NewGameTests.IsInGame, seconds), NewGameTests.RuntimeStateName + ", UI " + Services.GetService<IUIService>().UIState + ", loading screen: " + LoadingScreen.GetJoinedTags());
		}

		/// <summary>
		/// Clicks a button of the main menu and waits for the lobby.
		/// </summary>
		internal static LobbyScreen OpenLobby(GameFixture game, string mainMenuButton)
		{
			game.StartToMainMenu();
			Menus.Click(Menus.Window<MainMenuScreen>(), mainMenuButton);
			LobbyScreen lobby = Menus.Window<LobbyScreen>();
			Assert.True(GameFixture.RunUntil(() => lobby.Shown && lobby.GetComponentsInChildren<LobbySlot>().Any(lobbySlot => lobbySlot.Shown), 30));
			return lobby;
		}
	}
}
