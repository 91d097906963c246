using System.Linq;
using Mercury.Tests.Presentation;
using AutomationSession = Cyrotor.Framework.Automation.Session;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Automation
{
	/// <summary>
	/// The catalogue's tests, run by an automation session from the main menu.
	/// </summary>
	[Collection("Game")]
	public class CatalogTests
	{
		private readonly GameFixture game;

		public CatalogTests(GameFixture game)
		{
			this.game = game;
		}

		[Fact]
		public void ASessionRunsTheTestsItNamesAndReportsEachPassedOrFailed()
		{
			this.game.StartToMainMenu();
			// The lobby lists the profile's own personae: this player has made none (a former test may have saved one).
			System.Array.Clear(Cyrotor.Framework.Services.GetService<Cyrotor.Mercury.PlayerProfile.IPlayerProfileService>().PlayerProfileSummary.LocalData.LocalPersonaeId);
			bool quitAsked = false;
			System.Func<bool> keepTheSharedGame = () =>
			{
				quitAsked = true;
				return false;
			};
			UnityEngine.Application.wantsToQuit += keepTheSharedGame;
			try
			{
				Assert.True(AutomationSession.Configure(new[] { AutomationSession.Option, "DoNewGameThenLeave", "DoTestOutGameUI" }));
				AutomationSession.Start(Cyrotor.Framework.Application.Instance);

				// The lobby's launch is the staging's own steps, with the snapshots filled as the simulation fills them.
				Assert.True(GameFixture.RunUntil(() => AutomationSession.LastMessage == "Loading new game from lobby...", 120));
				InGame.Launch(InGame.NewGame());
				Assert.True(GameFixture.RunUntil(() => AutomationSession.IsOver, 120));
				Assert.Equal(new[] { "DoTestOutGameUI", "DoNewGameThenLeave" }, AutomationSession.Results.Select(result => result.Name));
				Assert.StartsWith("assertion failed: Couldn't find any component", AutomationSession.Results[0].Failure);
				Assert.True(AutomationSession.Results[1].Passed, AutomationSession.Results[1].Failure);
				GameFixture.RunFrames(1);
				Assert.True(quitAsked);
				Assert.Equal(1, PlayerLoopDriver.ExitCode);
			}
			finally
			{
				GameFixture.RunFrames(1);
				UnityEngine.Application.wantsToQuit -= keepTheSharedGame;
				AutomationSession.Configure(new string[0]);
				// The staging's launch was played, not run: the game goes, with the locks that its lobby holds.
				GameFixture.Shutdown();
			}
		}
	}
}
