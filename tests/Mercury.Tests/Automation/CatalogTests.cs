using System.Linq;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Mercury.Tests.Presentation;
using Mercury.Tests.Session;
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

		/// <summary>
		/// A session whose test fails at its first step reports it failed and quits with 1; a session of the test that
		/// plays a new game (new game, eight turns, quick save, leave, reload of the quick save), with the simulation's part
		/// played, runs it to its end, reports it passed and quits with 0.
		/// </summary>
		[Fact]
		public void ASessionRunsTheTestsItNamesAndReportsEachPassedOrFailed()
		{
			this.game.StartToMainMenu();
			// The lobby lists the profile's own personae, read from the shared registry file (a former run may have saved one
			// that does not hold up): this player has none.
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
				Assert.True(AutomationSession.Configure(new[] { AutomationSession.Option, "DoTestOutGameUI" }));
				AutomationSession.Start(Cyrotor.Framework.Application.Instance);
				Assert.True(GameFixture.RunUntil(() => AutomationSession.IsOver, 60));
				Assert.Equal("DoTestOutGameUI", AutomationSession.Results.Single().Name);
				Assert.StartsWith("assertion failed: Couldn't find any component", AutomationSession.Results[0].Failure);
				GameFixture.RunFrames(1);
				Assert.True(quitAsked);
				Assert.Equal(1, PlayerLoopDriver.ExitCode);

				quitAsked = false;
				Assert.True(AutomationSession.Configure(new[] { AutomationSession.Option, "DoPlay6TurnAndSave" }));
				PlayedSimulation.Play(InGame.NewGame());
				AutomationSession.Start(Cyrotor.Framework.Application.Instance);
				Assert.True(GameFixture.RunUntil(() =>
				{
					CatalogTests.PassTurnOnEmpireReady();
					return AutomationSession.IsOver;
				}, 240), AutomationSession.LastMessage);
				Assert.True(AutomationSession.Results.Single().Passed, AutomationSession.Results[0].Failure);
				Assert.Equal("Quicksave loaded.", AutomationSession.LastMessage);
				Assert.Equal(8, ((Cyrotor.Mercury.Game.GameSaveDescriptor)SandboxManager.StartSettings.SandboxStartSettings).Turn);
				GameFixture.RunFrames(1);
				Assert.True(quitAsked);
				Assert.Equal(0, PlayerLoopDriver.ExitCode);
			}
			finally
			{
				GameFixture.RunFrames(1);
				UnityEngine.Application.wantsToQuit -= keepTheSharedGame;
				AutomationSession.Configure(new string[0]);
			}
		}

		/// <summary>
		/// The simulation's answer to the empire's ready order: the turn ends and the next one begins (the game snapshot's
		/// turn and the sandbox's frame advance, the sandbox back in its turn's main state).
		/// </summary>
		private static void PassTurnOnEmpireReady()
		{
			while (SandboxManager.PostedOrders.Count > 0)
			{
				if (SandboxManager.PostedOrders.Dequeue() is OrderEmpireReady)
				{
					GameSnapshot.Data game = Snapshots.GameSnapshot.PresentationData;
					game.CurrentTurn++;
					Snapshots.GameSnapshot.SetPresentationData(game);
					SandboxSnapshot.Data sandbox = Snapshots.SandboxSnapshot.PresentationData;
					sandbox.Frame++;
					sandbox.CurrentSandboxStateName = "SandboxState_TurnMain";
					Snapshots.SandboxSnapshot.SetPresentationData(sandbox);
				}
			}
		}
	}
}
