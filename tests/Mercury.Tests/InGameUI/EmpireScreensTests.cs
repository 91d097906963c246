using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Xunit;

namespace Mercury.Tests.InGameUI
{
	/// <summary>
	/// The empire's full-screen windows: each shows what the simulation presents in its snapshot.
	/// </summary>
	[Collection("Game")]
	public class EmpireScreensTests
	{
		private readonly GameFixture game;

		public EmpireScreensTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The end game window stays hidden while the game goes on, and shows once the game snapshot presents the local
		/// empire's victory and the statistics snapshot, which the window starts, has been presented: the game goes on
		/// (no game over), so it shows the statistics, with the empire's rank (the second ordinal, from the zero-based rank 1).
		/// </summary>
		[Fact]
		public void TheEndGameWindowShowsAtTheGamesEnd()
		{
			GameSnapshot.Data data = Screens.NewGame();
			Screens.Enter(this.game, data);
			EndGameWindow window = Screens.Window<EndGameWindow>();
			GameFixture.RunFrames(5);
			Assert.False(window.Shown);

			GameStatisticsSnapshot.Data statistics = Snapshots.GameStatisticsSnapshot.PresentationData;
			statistics.EmpireStatistics = new[] { (EmpireStatistics)Screens.Allocate(new EmpireStatistics()) };
			statistics.MiscStatsPerEmpireIndex = new[] { new GameStatisticsSnapshot.MiscStats { Rank = 1 } };
			Snapshots.GameStatisticsSnapshot.SetPresentationData(statistics);
			data.EmpireInfo[0].EmpireEndGameStatus = EmpireEndGameStatus.TechnoVictory;
			Snapshots.GameSnapshot.SetPresentationData(data);

			Assert.True(Screens.RunUntil(() => window.Shown, 10, Snapshots.GameStatisticsSnapshot));
			Assert.False(Screens.Field<bool>(window, "isGameFinished"));
			Assert.Equal("%Ordinal2", Screens.Text(Screens.Field<object>(Screens.Field<object>(window, "statistics"), "playerInfo"), "playerRankNumberLabel"));
		}

		/// <summary>
		/// The control banner's technology button opens the technology popup, which lists the technologies that the
		/// technology snapshot presents as available (not those researched), by their UI mapper's title; a click on one
		/// asks the sandbox to research it now.
		/// </summary>
		[Fact]
		public void TheTechnologyPopupListsTheAvailableTechnologiesAndQueuesTheChosenOne()
		{
			Screens.Enter(this.game, Screens.NewGame());
			TechnologyScreenSnapshot.Data technologies = Snapshots.TechnologyScreenSnapshot.PresentationData;
			technologies.TechnologyInfo = new[]
			{
				new TechnologyInfo { TechnologyDefinitionName = new Cyrotor.StaticString("Technology_Era1_Pottery"), TechnologyState = Cyrotor.Mercury.Simulation.TechnologyStates.Available, IndexInQueue = -1 },
				new TechnologyInfo { TechnologyDefinitionName = new Cyrotor.StaticString("Technology_Era1_Masonry"), TechnologyState = Cyrotor.Mercury.Simulation.TechnologyStates.Completed, IndexInQueue = -1 },
			};
			Snapshots.TechnologyScreenSnapshot.SetPresentationData(technologies);

			Screens.Field<ControlBannerToggle>(Screens.Window<ControlBanner>(), "technologyButton").Toggle.Click();
			ControlBannerTechnologyPopup popup = Screens.Window<ControlBannerTechnologyPopup>();
			var items = Screens.Field<System.Collections.Generic.List<ControlBannerTechnologyPopup_TechnologyItem>>(popup, "currentAvailableTechnologyItems");
			Assert.True(Screens.RunUntil(() => popup.Shown && items.Count == 1, 5, Snapshots.TechnologyScreenSnapshot));
			Assert.Equal("%Technology_Era1_PotteryTitle", Screens.Text(items[0], "title"));

			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(items[0], "toggle").Click();
			GameFixture.RunFrames(2);
			var order = Assert.IsType<OrderEnqueueTechnology>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders));
			Assert.Equal("Technology_Era1_Pottery", order.TechnologyName.ToString());
		}
	}
}
