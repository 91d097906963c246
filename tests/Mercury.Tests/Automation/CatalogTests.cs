using System.Linq;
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
			bool quitAsked = false;
			System.Func<bool> keepTheSharedGame = () =>
			{
				quitAsked = true;
				return false;
			};
			UnityEngine.Application.wantsToQuit += keepTheSharedGame;
			try
			{
				Assert.True(AutomationSession.Configure(new[] { AutomationSession.Option, "DoTestOutGameUI", "DoTestDev3dMath" }));
				AutomationSession.Start(Cyrotor.Framework.Application.Instance);

				Assert.True(GameFixture.RunUntil(() => AutomationSession.IsOver, 120));
				Assert.Equal(new[] { "DoTestDev3dMath", "DoTestOutGameUI" }, AutomationSession.Results.Select(result => result.Name));
				Assert.True(AutomationSession.Results[0].Passed, AutomationSession.Results[0].Failure);
				Assert.StartsWith("assertion failed: Couldn't find any component", AutomationSession.Results[1].Failure);
				GameFixture.RunFrames(1);
				Assert.True(quitAsked);
				Assert.Equal(1, PlayerLoopDriver.ExitCode);
			}
			finally
			{
				UnityEngine.Application.wantsToQuit -= keepTheSharedGame;
				AutomationSession.Configure(new string[0]);
			}
		}
	}
}
