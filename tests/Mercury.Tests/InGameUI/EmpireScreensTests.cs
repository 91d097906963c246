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
		/// The simulation ends the game (game over): each empire's final fame, the empires' ranking and the local empire's
		/// rank in its statistics, with the local empire's techno victory in the game snapshot.
		/// </summary>
		private static void EndGame(GameSnapshot.Data data, Cyrotor.FixedPoint[] finalFames, int[] rankedEmpireIndexes, int localRank)
		{
			EndGameSnapshot.Data endGame = new EndGameSnapshot.Data();
			endGame.EndGameStatus = EndGameStatus.GameOver;
			endGame.StartingEraIndex = endGame.EndingEraIndex = 1;
			endGame.FinalFamePerEmpireIndex = finalFames;
			endGame.RankedEmpireIndexes = rankedEmpireIndexes;
			endGame.CivilizationInfoPerEmpireIndex = new CivilizationInfo[finalFames.Length];
			for (int empire = 0; empire < finalFames.Length; empire++)
			{
				endGame.CivilizationInfoPerEmpireIndex[empire] = new CivilizationInfo { EraSummariesLength = 2, EraSummariesByEraIndex = new[] { new EraSummaryInfo(), new EraSummaryInfo { FactionDefinitionName = data.EmpireInfo[0].CurrentFactionDefinitionName } } };
			}

			Snapshots.EndGameSnapshot.SetPresentationData(endGame);
			GameStatisticsSnapshot.Data statistics = Snapshots.GameStatisticsSnapshot.PresentationData;
			statistics.EmpireStatistics = new[] { new EmpireStatistics() };
			statistics.MiscStatsPerEmpireIndex = new[] { new GameStatisticsSnapshot.MiscStats { Rank = localRank } };
			Snapshots.GameStatisticsSnapshot.SetPresentationData(statistics);
			data.EmpireInfo[0].EmpireEndGameStatus = EmpireEndGameStatus.TechnoVictory;
			Snapshots.GameSnapshot.SetPresentationData(data);
		}

		/// <summary>
		/// At the game's end (game over, three empires ranked by their final fame), the end game window opens on the podium
		/// once its logo animation ends, with a place for each ranked empire in the order of the ranking, revealed by the
		/// podium's show animation with its fame picto: its rank and its final fame. Next goes on to the avatar presentation,
		/// then to the statistics, where Quit goes back to the main menu, while the simulation presents its game snapshot
		/// again after each Next and the windows refresh with the window shown.
		/// </summary>
		[Fact]
		public void ThePodiumShowsTheEmpiresPlacesAtTheGamesEnd()
		{
			GameSnapshot.Data data = Screens.NewGame(3);
			Screens.Enter(this.game, data);

			EndGame(data, new[] { (Cyrotor.FixedPoint)40, (Cyrotor.FixedPoint)120, (Cyrotor.FixedPoint)75 }, new[] { 1, 2, 0 }, 1);

			EndGameWindow window = Screens.Window<EndGameWindow>();
			Assert.True(GameFixture.RunUntil(() => window.Shown, 10));
			EndGamePodiumPanel podium = Screens.Field<EndGamePodiumPanel>(window, "podium");
			Assert.Equal(EndGameWindow.EndGamePanel.Podium, Screens.Field<EndGameWindow.EndGamePanel>(window, "currentPanel"));
			EndGamePodiumPanel_Place[] places = Screens.Field<EndGamePodiumPanel_Place[]>(podium, "placesByRank");
			Assert.True(podium.UITransform.VisibleSelf);
			for (int rank = 0; rank < 3; rank++)
			{
				Assert.Equal(rank + 1, places[rank].PlaceRank);
				Assert.True(places[rank].Shown && places[rank].UITransform.VisibleSelf && Screens.Field<Cyrotor.UI.UITransform>(places[rank], "famePictoTransform").VisibleSelf);
				Assert.Equal(new[] { "120", "75", "40" }[rank], Screens.Text(places[rank], "fameValueLabel"));
			}

			Screens.Field<Cyrotor.UI.Interactables.UIButton>(window, "nextPanelButton").Click();
			Snapshots.GameSnapshot.SetPresentationData(data);
			GameFixture.RunFrames(2);
			Assert.True(GameFixture.RunUntil(() => Screens.Field<EndGameWindow.EndGamePanel>(window, "currentPanel") == EndGameWindow.EndGamePanel.AvatarPresentation, 10));
			Assert.False(podium.UITransform.VisibleSelf);
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(window, "nextPanelButton").Click();
			Snapshots.GameSnapshot.SetPresentationData(data);
			GameFixture.RunFrames(2);
			Assert.True(GameFixture.RunUntil(() => Screens.Field<EndGameWindow.EndGamePanel>(window, "currentPanel") == EndGameWindow.EndGamePanel.Stats, 10));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(window, "quitButton").Click();
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 30));
		}

		/// <summary>
		/// At the end of a game of a single empire, the podium has no artwork to animate: Next still hides it and goes on to
		/// the avatar presentation.
		/// </summary>
		[Fact]
		public void NextLeavesThePodiumOfASingleEmpire()
		{
			GameSnapshot.Data data = Screens.NewGame(1);
			Screens.Enter(this.game, data);

			EndGame(data, new[] { (Cyrotor.FixedPoint)40 }, new[] { 0 }, 0);

			EndGameWindow window = Screens.Window<EndGameWindow>();
			Assert.True(GameFixture.RunUntil(() => window.Shown && Screens.Field<EndGameWindow.EndGamePanel>(window, "currentPanel") == EndGameWindow.EndGamePanel.Podium, 10));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(window, "nextPanelButton").Click();
			Snapshots.GameSnapshot.SetPresentationData(data);
			Assert.True(GameFixture.RunUntil(() => Screens.Field<EndGameWindow.EndGamePanel>(window, "currentPanel") == EndGameWindow.EndGamePanel.AvatarPresentation, 10), "the podium never ended its hide");
			Assert.False(Screens.Field<EndGamePodiumPanel>(window, "podium").UITransform.VisibleSelf);
		}

		/// <summary>
		/// Each screen opens from its button as the user goes: the control banner's society popup opens the civics screen,
		/// which lists the civics snapshot's civics (an enacted civic by its active choice; once legal, a click on it opens its
		/// choices, whose enact button asks to activate that choice); the religion popup opens the
		/// tenets screen, which lists the tenets of the tier to come (the first, with no religion yet), and its next button
		/// slides to the next tier; the empire banner,
		/// which names the empire's era by its UI mapper's full name, opens the empire screen on the civilization's current
		/// era, or, once a next faction is unlocked, on the choice of the next faction, a card for each faction that the
		/// snapshot offers; the mandatory to found a religion opens the religion's creation, which lists the founding tenets
		/// and founds the religion with the one chosen; the religion founded, the religion popup shows its share of the
		/// empire's followers as a percentage, and the tenets screen's pick of a tenet of the next tier, confirmed, asks for it
		/// as the next tenet.
		/// </summary>
		[Fact]
		public void TheCivicsReligionAndEmpireScreensOpenFromTheirButtonsAndShowTheSnapshot()
		{
			GameSnapshot.Data data = Screens.NewGame();
			Screens.Enter(this.game, data);
			CivicsScreenSnapshot.Data civics = Snapshots.CivicsScreenSnapshot.PresentationData;
			civics.CivicInfo = new[]
			{
				new CivicInfo { CivicDefinitionName = new Cyrotor.StaticString("Civic_Labour"), Choices = new[] { new CivicChoiceInfo { ChoiceName = new Cyrotor.StaticString("Civic_Labour_Serfdom") }, new CivicChoiceInfo { ChoiceName = new Cyrotor.StaticString("Civic_Labour_Guilds") } }, ActiveChoiceIndexPerMajorEmpire = new byte[] { 1 }, CivicStatusPerMajorEmpire = new[] { Cyrotor.Mercury.Data.Simulation.CivicStatuses.Enacted }, NecessaryCivicIndex = -1 },
			};
			Snapshots.CivicsScreenSnapshot.SetPresentationData(civics);
			ReligionUISnapshot.Data religion = Snapshots.ReligionUISnapshot.PresentationData;
			religion.CanChooseTenetFailureFlagsByTenetIndex = new ReligionFailureFlags[Snapshots.ReligionSnapshot.PresentationData.TenetInfo.Length];
			Snapshots.ReligionUISnapshot.SetPresentationData(religion);
			CivilizationSnapshot.Data civilization = Snapshots.CivilizationSnapshot.PresentationData;
			civilization.StartingEraIndex = 1;
			civilization.CurrentEraIndex = 2;
			civilization.EndingEraIndex = 6;
			civilization.CivilizationInfo.EraSummariesByEraIndex = new EraSummaryInfo[7];
			for (int era = 0; era <= civilization.CurrentEraIndex; era++)
			{
				civilization.CivilizationInfo.EraSummariesByEraIndex[era] = new EraSummaryInfo { FactionDefinitionName = new Cyrotor.StaticString("Faction_01") };
			}

			civilization.CivilizationInfo.EraSummariesLength = civilization.CurrentEraIndex + 1;
			Snapshots.CivilizationSnapshot.SetPresentationData(civilization);
			ControlBanner controlBanner = Screens.Window<ControlBanner>();

			Screens.Field<ControlBannerToggle>(controlBanner, "societyButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerSocietyPopup>().Shown, 5));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Window<ControlBannerSocietyPopup>(), "civicsScreenButton").Click();
			CivicsScreen civicsScreen = Screens.Window<CivicsScreen>();
			var civicsItems = Screens.Field<System.Collections.Generic.List<CivicsItem>>(civicsScreen, "currentCivicsItems");
			Assert.True(GameFixture.RunUntil(() => civicsScreen.Shown && civicsItems.Count == 1, 5));
			Assert.Equal("%Civic_Labour_GuildsTitle", Screens.Text(civicsItems[0], "title"));
			civics.CivicInfo[0].CivicStatusPerMajorEmpire[0] = Cyrotor.Mercury.Data.Simulation.CivicStatuses.Available;
			Snapshots.CivicsScreenSnapshot.SetPresentationData(civics);
			GameFixture.RunFrames(2);
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(civicsItems[0], "button").Click();
			CivicsChoicePanel choicePanel = Screens.Field<CivicsChoicePanel>(civicsScreen, "civicsChoicePanel");
			CivicsChoicePanel_Choice serfdom = Screens.Field<CivicsChoicePanel_Choice[]>(choicePanel, "choices")[0];
			Assert.True(GameFixture.RunUntil(() => choicePanel.Shown && Screens.Text(serfdom, "civicsChoiceTitle") == "%Civic_Labour_SerfdomTitle", 5));
			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(serfdom, "enactButton").Click();
			var enact = Assert.IsType<OrderActivateCivic>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders));
			Assert.Equal(("Civic_Labour", 0), (enact.CivicName.ToString(), enact.ChoiceIndex));

			Screens.Field<ControlBannerToggle>(controlBanner, "religionButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerReligionPopup>().Shown, 5));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Window<ControlBannerReligionPopup>(), "goToTenetButton").Click();
			ReligionTenetsScreen tenetsScreen = Screens.Window<ReligionTenetsScreen>();
			Assert.True(GameFixture.RunUntil(() => tenetsScreen.Shown, 5));
			var tenets = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(tenetsScreen.GetComponentsInChildren<ReligionTenetsScreen_TenetItem>(true), item => item.TenetIndex >= 0));
			Assert.Equal("Tenet_Tier1", Screens.Text(Assert.Single(tenets), "title"));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Field<ReligionTenetsScreen_TierSelector>(tenetsScreen, "tierSelector"), "nextButton").Click();
			Assert.True(GameFixture.RunUntil(() => System.Linq.Enumerable.Any(tenetsScreen.GetComponentsInChildren<ReligionTenetsScreen_TierItem>(true), item => item.TierIndex == 2 && item.Shown), 5));

			Assert.Equal("%Era1FullName", Screens.Text(Screens.Window<EmpireBanner>(), "eraTitle"));
			Screens.Window<EmpireBanner>().Toggle.Click();
			EmpireScreen empireScreen = Screens.Window<EmpireScreen>();
			Assert.True(GameFixture.RunUntil(() => empireScreen.Shown, 5));
			Assert.Equal("%Era2Title", Screens.Field<Cyrotor.UI.Renderers.UILabel[]>(Screens.Field<object>(empireScreen, "eraSelector"), "currentTitleLabels")[0].Text);
			Screens.Window<EmpireBanner>().Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => !empireScreen.Shown, 5));

			data.EmpireInfo[0].NextUnlockedFactionsCount = 1;
			data.EmpireInfo[0].MiscFlags |= EmpireMiscFlags.PendingFoundReligionOver;
			data.LocalEmpireInfo.CanEndTurn = true;
			Snapshots.GameSnapshot.SetPresentationData(data);
			CivilizationEvolutionsScreenSnapshot.Data evolutions = Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData;
			evolutions.NextFactionInfos.Add(new NextFactionInfo { FactionDefinitionName = new Cyrotor.StaticString("Faction_01"), Status = FactionStatus.Available, LockingEmpireIndex = -1 });
			Snapshots.CivilizationEvolutionsScreenSnapshot.SetPresentationData(evolutions);
			Screens.Window<EmpireBanner>().Toggle.Click();
			NextFactionChoicePanel choice = Screens.Field<NextFactionChoicePanel>(empireScreen, "nextFactionChoicePanel");
			var cards = Screens.Field<System.Collections.Generic.List<FactionCard>>(choice, "currentFactionCards");
			Assert.True(GameFixture.RunUntil(() => empireScreen.Shown && choice.Shown && cards.Count == 1, 5));
			Assert.Equal("Faction_01", cards[0].FactionDefinition.Name.ToString());
			Screens.Window<EmpireBanner>().Toggle.Click();

			MandatoryBanner_Item mandatory = Screens.Field<MandatoryBanner_Item>(Screens.Window<MandatoryBanner>(), "centerItem");
			Assert.True(GameFixture.RunUntil(() => mandatory.MandatoryType == typeof(MandatoryCreateFirstReligion), 5));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(mandatory, "button").Click();
			CreateReligionWindow create = Screens.Window<CreateReligionWindow>();
			Assert.True(GameFixture.RunUntil(() =>
			{
				Snapshots.GameSnapshot.SetPresentationData(data);
				return create.Shown;
			}, 20));
			CreateReligionWindow_TenetItem founding = Assert.Single(Screens.Field<CreateReligionWindow_TenetItem[]>(create, "allTenetItems"));
			Assert.Equal("Tenet_Tier0", Screens.Text(founding, "title"));
			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(create, "chooseButton").Click();
			Assert.Equal("Tenet_Tier0", Assert.IsType<OrderCreateFirstReligion>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders)).TenetName.ToString());

			ReligionSnapshot.Data founded = Snapshots.ReligionSnapshot.PresentationData;
			founded.Local.ReligionIndex = 0;
			founded.ReligionInfo = new ArrayWithFrame<ReligionInfo>(new[] { new ReligionInfo { CurrentTierIndex = 1, LeaderEmpireIndex = 0 } }, 2);
			Snapshots.ReligionSnapshot.SetPresentationData(founded);
			religion.CanChangeReligionFailureFlagsByReligionIndex = new ReligionFailureFlags[1];
			religion.LocalEmpireFollowersCountPerReligion = new[] { 30 };
			religion.LocalEmpireFollowersCountTotal = 120;
			Snapshots.ReligionUISnapshot.SetPresentationData(religion);
			Screens.Field<ControlBannerToggle>(controlBanner, "religionButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerReligionPopup>().Shown, 5));
			var repartition = Screens.Field<System.Collections.Generic.List<ControlBannerReligionPopup_FollowersRepartitionItem>>(Screens.Field<ControlBannerReligionPopup_FollowersRepartitionGroup>(Screens.Window<ControlBannerReligionPopup>(), "followersRepartitionGroup"), "currentRepartitionItems");
			Assert.Equal("25%", Screens.Text(Assert.Single(repartition), "gaugeLabel"));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Window<ControlBannerReligionPopup>(), "goToTenetButton").Click();
			Assert.True(GameFixture.RunUntil(() => tenetsScreen.Shown, 5));
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(System.Linq.Enumerable.Single(tenetsScreen.GetComponentsInChildren<ReligionTenetsScreen_TenetItem>(true), item => item.TenetIndex == 1), "toggle").Click();
			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Mercury.Tests.Menus.Menus.Click(Screens.Field<ReligionTenetsScreen_SelectionGroup>(tenetsScreen, "selectionGroup"), "confirmButton");
			Assert.Equal("Tenet_Tier1", Assert.IsType<OrderChooseNextTenet>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders)).TenetName.ToString());
		}

		/// <summary>
		/// The control banner's technology button opens the technology popup, which lists the technologies that the
		/// technology snapshot presents as available (not those researched), by their UI mapper's title; a click on one
		/// asks the sandbox to research it now; the popup's button opens the technology screen, which lists the technologies
		/// that the simulation answers, each by its UI mapper's title, and a click on one queues it. The end game window stays
		/// hidden while the game goes on, and shows once the
		/// game snapshot presents the local empire's victory and the statistics snapshot, which the window starts, has been
		/// presented: the game goes on (no game over), so it shows the statistics, with the empire's rank (the second
		/// ordinal, from the zero-based rank 1).
		/// </summary>
		[Fact]
		public void TheTechnologyPopupQueuesTheChosenTechnologyAndTheEndGameWindowShowsAtTheGamesEnd()
		{
			GameSnapshot.Data data = Screens.NewGame();
			var pottery = new TechnologyInfo { TechnologyDefinitionName = new Cyrotor.StaticString("Technology_Era1_Pottery"), TechnologyState = Cyrotor.Mercury.Simulation.TechnologyStates.Available, IndexInQueue = -1 };
			var eras = new[] { new TechnologicalEraInfo { EraDefinitionName = new Cyrotor.StaticString("Era1"), TechnologicalEraState = TechnologicalEraStates.Active } };
			System.Action<Cyrotor.Mercury.Presentation.PresentationChangeEventArgs> answer = change => Mercury.Tests.Session.PlayedSimulation.Answer<RequestAllTechnologies>(request => (request.AllTechnologies, request.AllTechnologyEras) = (new[] { pottery }, eras));
			this.game.StartToMainMenu();
			Cyrotor.Mercury.Presentation.Presentation.PresentationChange += answer;
			Screens.Enter(this.game, data);
			Cyrotor.Mercury.Presentation.Presentation.PresentationChange -= answer;
			TechnologyScreenSnapshot.Data technologies = Snapshots.TechnologyScreenSnapshot.PresentationData;
			technologies.TechnologyInfo = new[] { pottery, new TechnologyInfo { TechnologyDefinitionName = new Cyrotor.StaticString("Technology_Era1_Masonry"), TechnologyState = Cyrotor.Mercury.Simulation.TechnologyStates.Completed, IndexInQueue = -1 } };
			technologies.TechnologicalEraInfo = eras;
			Snapshots.TechnologyScreenSnapshot.SetPresentationData(technologies);

			Screens.Field<ControlBannerToggle>(Screens.Window<ControlBanner>(), "technologyButton").Toggle.Click();
			ControlBannerTechnologyPopup popup = Screens.Window<ControlBannerTechnologyPopup>();
			var items = Screens.Field<System.Collections.Generic.List<ControlBannerTechnologyPopup_TechnologyItem>>(popup, "currentAvailableTechnologyItems");
			Assert.True(GameFixture.RunUntil(() => popup.Shown && items.Count == 1, 5));
			Assert.Equal("%Technology_Era1_PotteryTitle", Screens.Text(items[0], "title"));

			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(items[0], "toggle").Click();
			GameFixture.RunFrames(2);
			var order = Assert.IsType<OrderEnqueueTechnology>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders));
			Assert.Equal("Technology_Era1_Pottery", order.TechnologyName.ToString());

			Screens.Field<Cyrotor.UI.Interactables.UIButton>(popup, "goToTechnologyScreenButton").Click();
			TechnologyScreen screen = Screens.Window<TechnologyScreen>();
			Assert.True(GameFixture.RunUntil(() => screen.Shown, 5));
			TechnologyItem technologyItem = Assert.Single(Screens.Field<System.Collections.Generic.Dictionary<Cyrotor.StaticString, TechnologyItem>>(screen, "itemsByTechnologyName")).Value;
			Assert.Equal("%Technology_Era1_PotteryTitle", Screens.Text(technologyItem, "title"));
			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(technologyItem, "toggle").Click();
			Assert.Equal("Technology_Era1_Pottery", Assert.IsType<OrderEnqueueTechnology>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders)).TechnologyName.ToString());

			EndGameWindow window = Screens.Window<EndGameWindow>();
			GameFixture.RunFrames(5);
			Assert.False(window.Shown);

			GameStatisticsSnapshot.Data statistics = Snapshots.GameStatisticsSnapshot.PresentationData;
			statistics.EmpireStatistics = new[] { new EmpireStatistics() };
			statistics.MiscStatsPerEmpireIndex = new[] { new GameStatisticsSnapshot.MiscStats { Rank = 1 } };
			Snapshots.GameStatisticsSnapshot.SetPresentationData(statistics);
			data.EmpireInfo[0].EmpireEndGameStatus = EmpireEndGameStatus.TechnoVictory;
			Snapshots.GameSnapshot.SetPresentationData(data);

			Assert.True(GameFixture.RunUntil(() => window.Shown, 10));
			Assert.False(Screens.Field<bool>(window, "isGameFinished"));
			Assert.Equal("%Ordinal2 2", Screens.Text(Screens.Field<object>(Screens.Field<object>(window, "statistics"), "playerInfo"), "playerRankNumberLabel"));
		}
	}
}
