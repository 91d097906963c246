using System.Diagnostics;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Analytics;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class ScenariosMenuTests
	{
		/// <summary>
		/// With --press and --forceanalytics public (set where the game reads its command line: this process's own is the
		/// test host's), the scenarios menu's first card and Start take the game in game with that scenario, whose game session
		/// the analytics report started (with the scenario's empires) with its settings; the pause menu's exit to desktop
		/// reports its end.
		/// </summary>
		[Fact]
		public void AScenarioPickedAndStartedReachesTheGame()
		{
			Cyrotor.Mercury.CommandLineArguments former = Cyrotor.Mercury.Application.CommandLineArguments;
			GameFixture.StartGame();
			Assert.True(GameFixture.RunUntil(() => Cyrotor.Mercury.Application.CommandLineArguments != former, 60));
			Cyrotor.Mercury.Application.CommandLineArguments.Press = true;
			typeof(Cyrotor.Mercury.Application).GetField("commandLineEndPoints", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, Cyrotor.Mercury.Analytics.ApplicationAnalyticsEndPoints.Public);
			ScenariosMenuScreen menu = null;
			Assert.True(GameFixture.RunUntil(() => (menu = Services.GetService<Cyrotor.Mercury.UI.Windows.IWindowsService>()?.GetWindow<ScenariosMenuScreen>())?.Shown == true, 120));

			ScenarioCard card = menu.GetComponentsInChildren<ScenarioCard>().First(candidate => candidate.ScenarioDefinition != null);
			Menus.Field<UIToggle>(card, "toggle").Click();
			GameFixture.RunFrames(1);
			Menus.Click(menu, "startScenarioButton");
			Mercury.Tests.Session.NewGameTests.PlayUntilInGame(Mercury.Tests.Presentation.InGame.NewGame());
			Assert.Equal(card.ScenarioDefinition.Name.ToString(), Services.GetService<ISessionService>().Session.Metadata.GetMetadata("ScenarioName"));
			Assert.Contains(Analytics_Public.Messages, message => message.EventName == "GameSessionStarted" && message.Content.Contains("\"empire_number\":" + card.ScenarioDefinition.MajorEmpires.Length));
			Assert.Contains(Analytics_Public.Messages, message => message.EventName == "GameSettings");

			Menus.Click(Menus.Window<MenuBanner>(), "pauseMenuButton");
			Assert.True(GameFixture.RunUntil(() => Menus.Window<PauseMenuModalWindow>().Shown, 5));
			Menus.Click(Menus.Window<PauseMenuModalWindow>(), "exitToDesktopButton");
			Menus.KeepingRegistryFile(() =>
			{
				Menus.Answer(MessageBox.Choice.Ok);
				Assert.True(GameFixture.RunUntil(() => UnityEngine.PlayerLoopDriver.QuitRequested, 10));
			});
			Assert.Equal("GameSessionEnded", Analytics_Public.Messages.Last().EventName);
			GameFixture.Shutdown();
		}

		/// <summary>
		/// The game started with --press (the command line is the process's own, so the example's player is started as
		/// a program) shows the scenarios menu in place of the main menu.
		/// </summary>
		[Fact]
		public void ThePressOptionShowsTheScenariosMenu()
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = System.AppContext.BaseDirectory,
			};
			foreach (string argument in new[] { typeof(Mercury.Player.Program).Assembly.Location, "game", "--frames", "1800", "--press", "+Settings/Devices/LogitechGSDK=false", "+Player/FTUXDone=true", "+Player/FTUXDoneRegistryVersion=1" })
			{
				start.ArgumentList.Add(argument);
			}

			string output;
			using (Process process = Process.Start(start))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				output += error.Result;
			}

			Assert.Contains("[Player] Runtime state: RuntimeState_OutGame", output);
			string shown = output.Substring(output.IndexOf("[Player] Windows shown:"));
			Assert.Contains("ScenariosMenuScreen", shown);
			Assert.DoesNotContain("MainMenuScreen", shown);
		}
	}
}
