using System.Diagnostics;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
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
		/// With --press (set where the game reads its command line: this process's own is the test host's), the scenarios
		/// menu's first card and Start take the game in game with that scenario.
		/// </summary>
		[Fact]
		public void AScenarioPickedAndStartedReachesTheGame()
		{
			Cyrotor.Mercury.CommandLineArguments former = Cyrotor.Mercury.Application.CommandLineArguments;
			GameFixture.StartGame();
			Assert.True(GameFixture.RunUntil(() => Cyrotor.Mercury.Application.CommandLineArguments != former, 60));
			Cyrotor.Mercury.Application.CommandLineArguments.Press = true;
			ScenariosMenuScreen menu = null;
			Assert.True(GameFixture.RunUntil(() => (menu = Services.GetService<Cyrotor.Mercury.UI.Windows.IWindowsService>()?.GetWindow<ScenariosMenuScreen>())?.Shown == true, 120));

			ScenarioCard card = menu.GetComponentsInChildren<ScenarioCard>().First(candidate => candidate.ScenarioDefinition != null);
			Menus.Field<UIToggle>(card, "toggle").Click();
			GameFixture.RunFrames(1);
			Menus.Click(menu, "startScenarioButton");
			Mercury.Tests.Session.NewGameTests.PlayUntilInGame(Mercury.Tests.Presentation.InGame.NewGame());
			Assert.Equal(card.ScenarioDefinition.Name.ToString(), Services.GetService<ISessionService>().Session.Metadata.GetMetadata("ScenarioName"));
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
