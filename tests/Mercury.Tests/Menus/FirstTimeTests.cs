using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class FirstTimeTests
	{
		/// <summary>
		/// A new player (no registry saved) is shown the first-time screen: a profile card for each valid profile, titled by
		/// its profile's UI mapper, Next refused until one is chosen; choosing the first card and Next sends the game to its
		/// staging state, whose session holds the chosen profile's tutorial scenario; the staging panel's Play takes it in game.
		/// </summary>
		[Fact]
		public void TheFirstTimeScreenOffersItsProfilesAndNextStartsTheChosenOne()
		{
			GameFixture.Shutdown();
			Menus.KeepingRegistryFile(() =>
			{
				File.Delete(Cyrotor.Framework.Application.RegistryFilePath);
				Cyrotor.Framework.Application.Registry.Clear();
				Cyrotor.Framework.Application.Registry.SetValue(Registers.LogitechGSDK, false);
				Mercury.Player.Program.LoadScene("game");
				Assert.True(GameFixture.RunUntil(() => Services.GetService<Cyrotor.Mercury.UI.Windows.IWindowsService>()?.GetWindow<FTUXScreen>()?.Shown == true, 120));
				Assert.False(Menus.Window<MainMenuScreen>().Shown);

				FTUXTutorialPanel tutorial = Menus.Field<FTUXTutorialPanel>(Menus.Window<FTUXScreen>(), "tutorialPanel");
				FTUXTutorialPanel_ProfileCard[] cards = Menus.Field<FTUXTutorialPanel_ProfileCard[]>(tutorial, "allProfileCards");
				Assert.Equal(FTUXScreen.ProfileConfigsPerProfileIndex.Count(config => config.IsValid), cards.Length);
				Assert.Equal(new[] { "%Profiles_BeginnerTitle", "%Profiles_AdvancedTitle", "%Profiles_SeasonedTitle" }, cards.Select(card => Menus.Field<Cyrotor.UI.Renderers.UILabel>(card, "title").Text));
				UIButton next = Menus.Field<UIButton>(tutorial, "nextButton");
				GameFixture.RunFrames(1);
				Assert.False(next.UITransform.InteractiveSelf);

				Menus.Field<UIToggle>(cards[0], "toggle").Click();
				GameFixture.RunFrames(1);
				Assert.True(cards[0].State);
				Assert.True(next.UITransform.InteractiveSelf);
				Menus.Click(tutorial, "nextButton");
				Assert.True(GameFixture.RunUntil(() => Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState?.GetType().Name == "RuntimeState_Staging", 30));
				Assert.True(GameFixture.RunUntil(() => Services.GetService<Cyrotor.Framework.Session.ISessionService>().Session?.Metadata.GetMetadata("ScenarioName") == FTUXScreen.ProfileConfigsPerProfileIndex[0].ScenarioName, 30));

				FTUXLobbyPanel lobby = Menus.Field<FTUXLobbyPanel>(Menus.Window<FTUXScreen>(), "lobbyPanel");
				Assert.True(GameFixture.RunUntil(() => lobby.Shown, 30));
				Menus.Click(lobby, "playButton");
				Mercury.Tests.Session.NewGameTests.PlayUntilInGame(Mercury.Tests.Presentation.InGame.NewGame());
			});
			GameFixture.Shutdown();
		}
	}
}
