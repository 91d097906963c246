using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Options;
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
		/// persona.
		/// </summary>
		[Fact]
		public void NewGameShowsTheLobbyWhereAnOptionAndASlotChange()
		{
			LobbyScreen lobby = NewGameTests.OpenLobby(this.game, "newGameButton");
			Assert.False(NewGameTests.Session.IsMultiplayerGame);

			NewGameTests.Find<UIToggle>(lobby, "worldTabToggle").Click();
			GameFixture.RunFrames(2);
			GameOptionCard[] cards = NewGameTests.Find<Component>(lobby, "worldOptionsPanel").GetComponentsInChildren<GameOptionCard>();
			Assert.Equal(new[] { "Small", "Normal" }, cards.Select(card => card.OptionStateValue));
			cards.First(card => card.OptionStateValue == "Small").Toggle.Click();
			GameFixture.RunFrames(2);
			Assert.Equal("Small", Services.GetService<IGameOptionsService>().GetOption(new StaticString("GameOption_WorldSize")).CurrentValue);
			Assert.Equal("Small", NewGameTests.Session.Metadata.GetMetadata("GameOption_WorldSize"));

			NewGameTests.Find<UIToggle>(lobby, "competitorsTabToggle").Click();
			GameFixture.RunFrames(2);
			LobbySlot[] lobbySlots = lobby.GetComponentsInChildren<LobbySlot>().Where(lobbySlot => lobbySlot.Shown).ToArray();
			Assert.Equal(NewGameTests.Session.Slots.Count, lobbySlots.Length);
			Cyrotor.Mercury.Session.SessionSlot aiSlot = NewGameTests.Session.Slots[1];
			Assert.False(aiSlot.IsHuman);
			long persona = aiSlot.PersonaSummary.Key.UniqueIdentifier;
			NewGameTests.Find<UIButton>(lobbySlots.First(lobbySlot => lobbySlot.SessionSlot == aiSlot), "nextPersonaButton").Click();
			GameFixture.RunFrames(2);
			Assert.NotEqual(persona, aiSlot.PersonaSummary.Key.UniqueIdentifier);
		}

		/// <summary>
		/// Multiplayer shows the join-game screen, which reports that no lobby can be listed or joined; its new game hosts
		/// a lobby on this machine, whose chat shows a line the player writes and the answer of a chat command.
		/// </summary>
		[Fact]
		public void MultiplayerHostsALobbyWithItsChat()
		{
			this.game.StartToMainMenu();
			NewGameTests.Find<UIButton>(NewGameTests.Window<MainMenuScreen>(), "multiplayerButton").Click();
			JoinGameScreen joinGameScreen = NewGameTests.Window<JoinGameScreen>();
			Assert.True(GameFixture.RunUntil(() => joinGameScreen.Shown, 10));
			Assert.True(NewGameTests.Find<UIShowable>(joinGameScreen, "errorPanel").Shown);

			UITextField lobbyIdTextField = NewGameTests.Find<UITextField>(joinGameScreen, "lobbyIdTextField");
			lobbyIdTextField.Type("0x0000000000000002");
			NewGameTests.Find<UIButton>(joinGameScreen, "lobbyIdConnectButton").Click();
			GameFixture.RunFrames(2);
			Assert.Equal("%JoinGameScreenInvalidLobbyTitle", NewGameTests.Find<UILabel>(joinGameScreen, "errorMessage").Text);
			Assert.Equal("RuntimeState_OutGame", NewGameTests.RuntimeStateName);

			NewGameTests.Find<UIButton>(joinGameScreen, "newGameButton").Click();
			LobbyScreen lobby = NewGameTests.Window<LobbyScreen>();
			Assert.True(GameFixture.RunUntil(() => lobby.Shown, 30));
			Assert.True(NewGameTests.Session.IsMultiplayerGame);
			Assert.Equal(NewGameTests.Session.LocalMember, NewGameTests.Session.Lobby.LobbyOwner);
			Assert.True(NewGameTests.Session.Slots[0].IsHuman);

			ChatWindow chat = NewGameTests.Window<ChatWindow>();
			Assert.True(GameFixture.RunUntil(() => chat.Shown, 5));
			UITextField chatTextField = NewGameTests.Find<UITextField>(chat, "chatTextField");
			chatTextField.Type("Hello");
			chatTextField.Validate();
			chatTextField.Type("/?");
			chatTextField.Validate();
			GameFixture.RunFrames(2);
			string[] lines = chat.GetComponentsInChildren<ChatLine>().Select(line => NewGameTests.Find<UILabel>(line, "messageLabel").Text).ToArray();
			Assert.Contains("Hello", lines);
			Assert.Contains(lines, line => line.Contains("Command: /Whisper"));
		}

		/// <summary>
		/// Clicks a button of the main menu and waits for the lobby.
		/// </summary>
		internal static LobbyScreen OpenLobby(GameFixture game, string mainMenuButton)
		{
			game.StartToMainMenu();
			NewGameTests.Find<UIButton>(NewGameTests.Window<MainMenuScreen>(), mainMenuButton).Click();
			LobbyScreen lobby = NewGameTests.Window<LobbyScreen>();
			Assert.True(GameFixture.RunUntil(() => lobby.Shown && lobby.GetComponentsInChildren<LobbySlot>().Any(lobbySlot => lobbySlot.Shown), 30));
			return lobby;
		}

		/// <summary>
		/// The window of the UI scene.
		/// </summary>
		internal static T Window<T>() where T : UIWindow
		{
			return Services.GetService<IWindowsService>().GetWindow<T>();
		}

		/// <summary>
		/// A control of a window, found by the name its field gives it.
		/// </summary>
		internal static T Find<T>(Component owner, string name) where T : Component
		{
			return owner.transform.Find(name).GetComponent<T>();
		}
	}
}
