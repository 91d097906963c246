using System;
using System.Linq;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using InGame = Mercury.Tests.Presentation.InGame;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.InGameUI
{
	/// <summary>
	/// The screens of what the user selects on the world: each shows the values that its cursor's snapshot presents.
	/// </summary>
	[Collection("Game")]
	public class SelectionScreensTests
	{
		private readonly GameFixture game;

		public SelectionScreensTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// A click on the empire's city selects it: the settlement screen shows the name that the settlement cursor's snapshot
		/// presents, its population among the header's details, its rename and relocate-capital buttons enabled as those actions' infos allow. A click on the empire's
		/// army then selects it: the army screen takes the settlement screen's place and shows an item for each unit that the
		/// army cursor's snapshot presents, and the tutorial follows the army cursor's domain; Escape closes it. A click on its squadron (whose pin shows its number of units) opens the squadron
		/// screen with the squadron cursor's name, strength and units; the actions that both screens bound have their tutorial
		/// tags. A click on a minor faction's settlement opens the minor faction screen with that faction's name (its UI
		/// mapper's title), with no exception on the way.
		/// </summary>
		[Fact]
		public void AClickOnASettlementAnArmyASquadronAndAMinorFactionOpensTheirScreens()
		{
			int cityTile = (5 * InGame.Width) + 3;
			int squadronTile = (5 * InGame.Width) + 4;
			int minorTile = (4 * InGame.Width) + 4;
			GameSnapshot.Data data = Screens.NewGame();
			data.EmpireInfo = new[] { data.EmpireInfo[0], data.EmpireInfo[0], data.EmpireInfo[0] };
			data.EmpireInfo[1].SimulationEntityGuid = new SimulationEntityGUID(101);
			data.EmpireInfo[1].IsControlledByHuman = false;
			data.EmpireInfo[1].CurrentFactionDefinitionName = new StaticString("MinorFaction_01");
			data.EmpireInfo[1].IdeologyInfo.CulturalProximityPerEmpire = new ArrayWithFrame<CulturalProximityInfo>(Enumerable.Repeat(new CulturalProximityInfo { CulturalProximityDefinitionName = new StaticString("CulturalProximity_Neutral"), Value = FixedPoint.HalfOne }, 3).ToArray(), 1);
			data.EmpireInfo[2].SimulationEntityGuid = new SimulationEntityGUID(102);
			data.EmpireInfo[2].IsControlledByHuman = false;
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = cityTile, EmpireIndex = 0, SiegeInfoIndex = -1 }, new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(13), TileIndex = minorTile, EmpireIndex = 1, SiegeInfoIndex = -1 } }, 1);
			data.LocalEmpireInfo.DistrictInfo = new ArrayWithFrame<DistrictInfo>(new[] { SelectionScreensTests.CityCenter(12, 11, cityTile, 0), SelectionScreensTests.CityCenter(14, 13, minorTile, 1) }, 1);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			data.TerritoryInfo.Data[0].AdjacentTerritoryIndexes = new[] { 1 };
			data.TerritoryInfo.Data[1].AdjacentTerritoryIndexes = new[] { 0 };
			data.SquadronInfo = new ArrayWithFrame<SquadronInfo>(new[] { new SquadronInfo { SimulationEntityGUID = new SimulationEntityGUID(51), TileIndex = squadronTile, NumberOfUnits = 1, HealthRatio = FixedPoint.One, LeaderUnitGUID = new SimulationEntityGUID(33), LeaderUnitDefinitionName = new StaticString("Unit_Archer") } }, 1);
			Screens.Enter(this.game, data);

			var settlement = Snapshots.SettlementCursorSnapshot.PresentationData;
			settlement.SettlementGUID = new SimulationEntityGUID(11);
			settlement.EmpireIndex = 0;
			settlement.EntityName = new EntityNameInfo { UserDefinedName = "Aspar" };
			settlement.Population = 3;
			settlement.PopulationLimit = 5;
			settlement.SettlementActionInfos = new SettlementActionInfo[Enum.GetValues<SettlementActionType>().Max(type => (int)type) + 1];
			settlement.SettlementActionInfos[(int)SettlementActionType.Rename].IsValid = true;
			settlement.SettlementActionInfos[(int)SettlementActionType.ChangeCapital].IsValid = true;
			Snapshots.SettlementCursorSnapshot.SetPresentationData(settlement);
			SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.DistrictPresentationEntities.Select(access => access.Entity).Single(entity => entity != null && entity.WorldPosition == new WorldPosition(cityTile)).transform.position, new WorldPosition(cityTile));
			SettlementScreen settlementScreen = Screens.Window<SettlementScreen>();
			Assert.True(GameFixture.RunUntil(() => settlementScreen.Shown, 10));
			object settlementHeader = Screens.Field<object>(settlementScreen, "headerPanel");
			Assert.Equal("Aspar", Screens.Text(settlementHeader, "settlementNameLabel"));
			Assert.Equal("3/5", Screens.Text(Screens.Field<object>(settlementHeader, "populationItem"), "label"));
			Assert.True(Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Field<SettlementActionButton>(settlementHeader, "renameCityButton"), "button").UITransform.InteractiveSelf);
			Assert.True(Screens.Field<Cyrotor.UI.Interactables.UIButton>(Screens.Field<SettlementActionButton>(settlementHeader, "relocateCapitalButton"), "button").UITransform.InteractiveSelf);

			var army = Snapshots.ArmyCursorSnapshot.PresentationData;
			army.EntityGUID = new SimulationEntityGUID(21);
			army.MercenaryIndex = -1;
			army.GoToActionInfoIndex = -1;
			army.ArmyMissionIndex = -1;
			army.RansackInfoIndex = -1;
			army.TileIndex = (5 * InGame.Width) + 5;
			army.ArmyActions = new ArmyActionInfo[Enum.GetValues<ArmyActionType>().Max(type => (int)type) + 1];
			army.UnitInfo = new[] { SelectionScreensTests.Unit(31), SelectionScreensTests.Unit(32) };
			Snapshots.ArmyCursorSnapshot.SetPresentationData(army);
			SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.PresentationArmyEntities[0].transform.position, new WorldPosition(5, 5));
			ArmyScreen armyScreen = Screens.Window<ArmyScreen>();
			Assert.True(GameFixture.RunUntil(() => armyScreen.Shown && !settlementScreen.Shown, 10));
			Assert.Equal(2, Screens.Field<Cyrotor.UI.PerformanceList<UnitItem_Toggle>>(Screens.Field<object>(armyScreen, "militaryForceManagementPanel"), "filledUnitItems").Count);
			Assert.Equal(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.ArmyCursor, Screens.Field<Cyrotor.Mercury.Data.Tutorial.TutorialDomain>(PresentationRoot.PresentationTutorialController, "currentCursorDomain"));
			GameFixture.PressKey(KeyCode.Escape);
			Assert.True(GameFixture.RunUntil(() => !armyScreen.Shown, 5));

			var squadron = Snapshots.SquadronCursorSnapshot.PresentationData;
			squadron.EntityGUID = new SimulationEntityGUID(51);
			squadron.EntityName = new EntityNameInfo { UserDefinedName = "Zephyr" };
			squadron.TileIndex = squadronTile;
			squadron.NumberOfUnits = 1;
			squadron.CombatStrength = 12;
			squadron.SquadronActions = new SquadronActionInfo[Enum.GetValues<SquadronActionType>().Max(type => (int)type) + 1];
			squadron.UnitInfo = new[] { SelectionScreensTests.Unit(33) };
			squadron.UnitState = new Cyrotor.Mercury.Simulation.SquadronState[1];
			Snapshots.SquadronCursorSnapshot.SetPresentationData(squadron);
			SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.GetSquadron(51).transform.position, new WorldPosition(squadronTile));
			SquadronScreen squadronScreen = Screens.Window<SquadronScreen>();
			Assert.True(GameFixture.RunUntil(() => squadronScreen.Shown && !armyScreen.Shown, 10));
			Assert.Equal("Zephyr", Screens.Text(Screens.Field<object>(squadronScreen, "headerPanel"), "squadronNameLabel"));
			Assert.Equal("12", Screens.Text(Screens.Field<object>(Screens.Field<object>(squadronScreen, "headerPanel"), "squadronStrengthStatItem"), "statValueLabel"));
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SquadronPin>(), pin => pin.Shown && Screens.Text(Screens.Field<object>(pin, "core"), "numberOfUnitsLabel") == "1");
			Assert.Equal(1, Screens.Field<Cyrotor.UI.PerformanceList<UnitItem_Toggle>>(Screens.Field<object>(squadronScreen, "militaryForceManagementPanel"), "filledUnitItems").Count);
			SelectionScreensTests.AssertTutorialTagsOfActions(armyScreen, squadronScreen);

			var minor = Snapshots.SettlementCursorSnapshot.PresentationData;
			minor.SettlementGUID = new SimulationEntityGUID(13);
			minor.EmpireIndex = 1;
			minor.SettlementActionInfos = new SettlementActionInfo[Enum.GetValues<SettlementActionType>().Max(type => (int)type) + 1];
			Snapshots.SettlementCursorSnapshot.SetPresentationData(minor);
			MinorFactionScreen minorScreen = Screens.Window<MinorFactionScreen>();
			Assert.Empty(Mercury.Tests.Menus.Menus.ExceptionsDuring(() =>
			{
				SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.DistrictPresentationEntities.Select(access => access.Entity).Single(entity => entity != null && entity.WorldPosition == new WorldPosition(minorTile)).transform.position, new WorldPosition(minorTile));
				Assert.True(GameFixture.RunUntil(() => minorScreen.Shown && !squadronScreen.Shown && !settlementScreen.Shown, 10));
			}));
			Assert.Contains("%MinorFaction_01Title", Screens.Text(Screens.Field<object>(minorScreen, "minorFactionHeaderPanel"), "minorFactionNameLabel"));
		}

		/// <summary>
		/// Each action that the army and squadron screens bound to their action items has its tutorial tag: the tutorial
		/// logs none of them as not handled.
		/// </summary>
		private static void AssertTutorialTagsOfActions(ArmyScreen armyScreen, SquadronScreen squadronScreen)
		{
			var unhandled = new System.Collections.Generic.List<string>();
			Action<Cyrotor.LogMessage> onLog = message =>
			{
				if (message.Message.Contains("is not handled"))
				{
					unhandled.Add(message.Message);
				}
			};
			Cyrotor.Diagnostics.MessageLogged += onLog;
			try
			{
				foreach (ArmyActionItem item in armyScreen.GetComponentsInChildren<ArmyActionItem>(true).Where(item => Screens.Field<ArmyActionType>(item, "armyActionType") != ArmyActionType.Invalid))
				{
					TutorialHelper.GetArmyActionStaticString(Screens.Field<ArmyActionType>(item, "armyActionType"));
				}

				foreach (SquadronActionItem item in squadronScreen.GetComponentsInChildren<SquadronActionItem>(true).Where(item => Screens.Field<SquadronActionType>(item, "squadronActionType") != SquadronActionType.Count))
				{
					TutorialHelper.GetSquadronActionStaticString(Screens.Field<SquadronActionType>(item, "squadronActionType"));
				}
			}
			finally
			{
				Cyrotor.Diagnostics.MessageLogged -= onLog;
			}

			Assert.Empty(unhandled);
		}

		/// <summary>
		/// The city center of a settlement of that empire, as the simulation presents it among the districts that the local
		/// empire sees.
		/// </summary>
		private static DistrictInfo CityCenter(ulong guid, ulong settlement, int tile, int empire)
		{
			return new DistrictInfo { SimulationEntityGUID = new SimulationEntityGUID(guid), SettlementSimulationEntityGUID = settlement, TileIndex = tile, EmpireIndex = (byte)empire, DistrictDefinitionName = new StaticString("Extension_Base_CityCenter"), IsAllocated = true, IsMainBorough = true, HealthRatio = 1f, DistrictType = Cyrotor.Mercury.Terrain.DistrictTypes.Central };
		}

		/// <summary>
		/// The management banner's settlements toggle opens the all-settlements window, which lists each settlement that its
		/// snapshot presents with its population; the military forces toggle then opens the all-military-forces window in its
		/// place, which lists each land army of its snapshot with an item for each of its units, and its air tab the squadrons.
		/// </summary>
		[Fact]
		public void TheManagementBannerOpensTheListsOfSettlementsAndMilitaryForces()
		{
			GameSnapshot.Data data = Screens.NewGame();
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = (5 * InGame.Width) + 3, EmpireIndex = 0, SiegeInfoIndex = -1 } }, 1);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			data.TerritoryInfo.Data[0].AdjacentTerritoryIndexes = new[] { 1 };
			data.TerritoryInfo.Data[1].AdjacentTerritoryIndexes = new[] { 0 };
			data.SquadronInfo = new ArrayWithFrame<SquadronInfo>(new[] { new SquadronInfo { SimulationEntityGUID = new SimulationEntityGUID(51), TileIndex = (5 * InGame.Width) + 3, NumberOfUnits = 1, HealthRatio = FixedPoint.One, LeaderUnitGUID = new SimulationEntityGUID(33), LeaderUnitDefinitionName = new StaticString("Unit_Archer") } }, 1);
			data.EmpireInfo[0].SortedSettlementGUIDsLength = 1;
			data.EmpireInfo[0].SortedArmyGUIDsLength = 1;
			data.LocalEmpireInfo.SortedSettlementGUIDs = new[] { new SimulationEntityGUID(11) };
			data.LocalEmpireInfo.SortedSettlementGUIDsLength = 1;
			data.LocalEmpireInfo.SortedArmyGUIDs = new[] { new SimulationEntityGUID(21) };
			data.LocalEmpireInfo.SortedArmyGUIDsLength = 1;
			Screens.Enter(this.game, data);

			var settlements = Snapshots.AllSettlementsWindowSnapshot.PresentationData;
			settlements.LocalSettlementInfo = new[] { new AdvancedSettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = (5 * InGame.Width) + 3, SettlementStatus = Cyrotor.Mercury.Data.Simulation.SettlementStatuses.City, Population = 7, PopulationLimit = 9, Fortification = 12.5f } };
			settlements.LocalSettlementInfoLength = 1;
			settlements.LocalSettlementsCountPerSettlementStatus = new int[6];
			settlements.LocalSettlementsCountPerSettlementStatus[(int)Cyrotor.Mercury.Data.Simulation.SettlementStatuses.City] = 1;
			Snapshots.AllSettlementsWindowSnapshot.SetPresentationData(settlements);
			ManagementBanner banner = Screens.Window<ManagementBanner>();
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(banner, "allSettlementsToggle").Click();
			AllSettlementsWindow settlementsWindow = Screens.Window<AllSettlementsWindow>();
			var settlementItems = Screens.Field<System.Collections.Generic.List<AllSettlementsWindow_SettlementItem>>(Screens.Field<object>(settlementsWindow, "settlementList"), "currentSettlementItems");
			Assert.True(GameFixture.RunUntil(() => settlementsWindow.Shown && settlementItems.Count == 1, 10));
			Assert.Contains("7", Screens.Text(settlementItems[0], "popCountLabel"));
			Assert.Equal("12.5", Screens.Text(settlementItems[0], "fortificationLabel"));

			var forces = Snapshots.AllMilitaryForcesWindowSnapshot.PresentationData;
			forces.LandArmiesInfo = new ArrayWithFrame<ArmyInfoWithUnits>(new[] { new ArmyInfoWithUnits { SimulationEntityGUID = new SimulationEntityGUID(21), ArmyInfoIndex = 0, UnitInfo = new[] { SelectionScreensTests.Unit(31), SelectionScreensTests.Unit(32) } } }, 1);
			forces.NumberOfLandArmies = 1;
			forces.SquadronsInfo = new ArrayWithFrame<SquadronInfoWithUnits>(new[] { new SquadronInfoWithUnits { SimulationEntityGUID = new SimulationEntityGUID(51), SquadronInfoIndex = 0, UnitInfo = new[] { SelectionScreensTests.Unit(33) } } }, 1);
			forces.NumberOfSquadrons = 1;
			Snapshots.AllMilitaryForcesWindowSnapshot.SetPresentationData(forces);
			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(banner, "allMilitaryForcesToggle").Click();
			AllMilitaryForcesWindow forcesWindow = Screens.Window<AllMilitaryForcesWindow>();
			var forceItems = Screens.Field<System.Collections.Generic.List<AllMilitaryForcesWindow_MilitaryForceItem>>(Screens.Field<object>(forcesWindow, "landArmiesList"), "currentMilitaryForceItems");
			Assert.True(GameFixture.RunUntil(() => forcesWindow.Shown && !settlementsWindow.Shown && forceItems.Count == 1, 10));
			Assert.Equal(2, Screens.Field<System.Collections.Generic.List<UnitItem2>>(forceItems[0], "currentUnitItems").Count);

			Screens.Field<Cyrotor.UI.Interactables.UIToggle>(Screens.Field<AllMilitaryForcesWindow_TabItem[]>(forcesWindow, "allTabsPerListingMode")[(int)AllMilitaryForcesWindow.ListingMode.Air], "toggle").Click();
			var squadronItems = Screens.Field<System.Collections.Generic.List<AllMilitaryForcesWindow_MilitaryForceItem>>(Screens.Field<object>(forcesWindow, "squadronsList"), "currentMilitaryForceItems");
			Assert.True(GameFixture.RunUntil(() => squadronItems.Count == 1, 10));
			Assert.Equal(new SimulationEntityGUID(51), squadronItems[0].Cache.SimulationEntityGUID);
			Assert.Single(Screens.Field<System.Collections.Generic.List<UnitItem2>>(squadronItems[0], "currentUnitItems"));
		}

		/// <summary>
		/// Each empire's army presents once on the world. A battle that the local empire's army starts against another empire's army comes in the battle report snapshot:
		/// once the simulation asks the attacker to confirm it, the battle is selected and the battle screen shows it, with
		/// the attacker's objective (eliminate all) and its phase (waiting for its confirmation), and the battle army screen
		/// beside it the local empire's side with its army's unit (its veterancy under the veterancy level's UI mapper); that unit, once idle with more status categories than its
		/// pin has icons, shows the first ones by name as icons and the rest in its overflow item. Once the battle is over and the simulation reports its
		/// aftermath in the notification banner, its pin shows on the world; a click on it shows the aftermath screen on the
		/// local empire's side, with its army and its unit. A bombardment of the local empire that the simulation then reports shows its pin
		/// too, and a click on it the bombardment aftermath screen on the local empire's losses.
		/// </summary>
		[Fact]
		public void ABattleOfTheSnapshotShowsTheBattleScreenThenItsAftermathAndABombardmentItsAftermath()
		{
			int attackerTile = (5 * InGame.Width) + 5;
			int defenderTile = (5 * InGame.Width) + 6;
			GameSnapshot.Data data = Screens.NewGame(2);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, attackerTile), InGame.Army(22, defenderTile) }, 1);
			data.ArmyInfo.Data[1].EmpireIndex = 1;
			Screens.Enter(this.game, data);
			Assert.Equal(new[] { 21UL, 22UL }, UnityEngine.Object.FindObjectsOfType<PresentationArmy>().Select(army => (ulong)army.SimulationEntityGuid).OrderBy(guid => guid));
			Snapshots.DiplomaticCursorSnapshot.SetPresentationData(Snapshots.DiplomaticCursorSnapshot.PresentationData);

			var report = new BattleReport
			{
				BattleGuid = new SimulationEntityGUID(31),
				Attacker = new BattleReportGroupInfo { ArmyGuid = new SimulationEntityGUID(21), Role = BattleGroupRoleType.Attacker },
				Defender = new BattleReportGroupInfo { ArmyGuid = new SimulationEntityGUID(22), Role = BattleGroupRoleType.Defender, LeaderEmpireIndex = 1 },
				AttackerTileIndex = attackerTile,
				DefenderTileIndex = defenderTile,
				DefenderEmpireIndex = 1,
				SiegeInfoIndex = -1,
				SimulationBattleState = BattleState.BattleDeployment,
				BattleActions = new[]
				{
					new BattleReportAction { Type = BattleReportActionTypes.BattleAreaLoaded, BattleArenaTileIndexes = new[] { attackerTile, defenderTile }, DistrictGUIDs = new SimulationEntityGUID[0] },
					new BattleReportAction { Type = BattleReportActionTypes.BattleLoaded, AdditionalData = 3 << 16 },
					SelectionScreensTests.ContenderJoined(0, BattleGroupRoleType.Attacker, 41, attackerTile),
					SelectionScreensTests.ContenderJoined(1, BattleGroupRoleType.Defender, 42, defenderTile),
					SelectionScreensTests.ParticipantJoined(SelectionScreensTests.ContenderJoined(0, BattleGroupRoleType.Attacker, 41, attackerTile), 21),
					SelectionScreensTests.ParticipantJoined(SelectionScreensTests.ContenderJoined(1, BattleGroupRoleType.Defender, 42, defenderTile), 22),
					new BattleReportAction { Type = BattleReportActionTypes.StartConfirmation, EmpireIndex = 0 },
				},
			};
			report.BattleActionCount = report.BattleActions.Length;
			var reports = new BattleReportSnapshot.Data { BattleReportCount = 1 };
			reports[0] = report;
			Snapshots.BattleReportSnapshot.SetPresentationData(reports);

			BattleScreen screen = Screens.Window<BattleScreen>();
			Assert.True(GameFixture.RunUntil(() => screen.Shown, 10));
			Assert.IsType<BattleReportCursor>(PresentationRoot.PresentationCursorController.CurrentCursor);
			Assert.Equal("%BattleObjectiveEliminateAll", Screens.Text(Screens.Field<object>(screen, "battleStatus"), "objectiveLabel"));
			Assert.Equal("%BattleObjectiveWaitingYourEmpireConfirmation", Screens.Text(screen.BattleScreen_BattleActions, "phaseLabel"));
			BattleArmyScreen armyScreen = Screens.Window<BattleArmyScreen>();
			Assert.True(GameFixture.RunUntil(() => armyScreen.Shown, 10));
			Assert.Equal("%BattleArmyScreenMyBattleManagementTitle", Screens.Text(Screens.Field<object>(armyScreen, "headerPanel"), "headerTitle"));
			Assert.Equal(1, Screens.Field<Cyrotor.UI.PerformanceList<UnitItem_Toggle>>(Screens.Field<object>(armyScreen, "inBattlePanel"), "battleUnitItems").Length);
			Assert.Equal("%UIUnitSingleStats_VeterancyLevelTitle", Screens.Field<Cyrotor.Mercury.UI.Tooltips.TitleAndDescription>(Screens.Field<object>(armyScreen.GetComponentsInChildren<UnitManagementPanel_BattleUnitStats>(true).Single(), "veterancyStatItem"), "militarySingleStatTooltipTarget").Title);

			BattleReportUnitInfo idle = SelectionScreensTests.ContenderJoined(0, BattleGroupRoleType.Attacker, 41, attackerTile).BattleUnitInfo[0];
			idle.BattleUnitState = BattleUnitState.Idle;
			idle.StatusSummary = new EntityStatusSummary { Count = 4, Data = new[] { "Status_D", "Status_C", "Status_B", "Status_A" }.Select(name => new EntityStatusSummary.StatusCategoryInfo { CategoryName = new StaticString(name), ShouldBeShownInBattleUI = true }).ToArray() };
			report.BattleActions = report.BattleActions.Append(new BattleReportAction { Type = BattleReportActionTypes.UpdateBattleUnits, BattleUnitInfo = new[] { idle } }).ToArray();
			report.BattleActionCount = report.BattleActions.Length;
			reports[0] = report;
			Snapshots.BattleReportSnapshot.SetPresentationData(reports);
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BattleUnitPin_PustuleStatusItem>().Count(item => item.IsBoundTo(new SimulationEntityGUID(41), new StaticString("Status_A")) || item.IsBoundTo(new SimulationEntityGUID(41), new StaticString("Status_B"))) == 2, 10));
			BattleUnitPin_Statuses statuses = UnityEngine.Object.FindObjectsOfType<BattleUnitPin_Statuses>().Single(pin => Screens.Field<SimulationEntityGUID>(pin, "entityGUID") == new SimulationEntityGUID(41));
			Assert.Equal(new[] { "Status_C", "Status_D" }, Screens.Field<ListOfStruct<EntityStatusSummary.StatusCategoryInfo>>(statuses, "multipleStatusCategoryInfos").Select(info => info.CategoryName.ToString()));

			var aftermath = new Notification<BattleAftermathNotificationData> { NotificationId = 61, NotificationDataType = typeof(BattleAftermathNotificationData), NotificationStatus = NotificationStatus.Active };
			aftermath.Data.BattleAftermathInfo = new BattleAftermathInfo
			{
				BattleGUID = new SimulationEntityGUID(31),
				NumberOfRounds = 3,
				DefenderTerritoryIndex = 0,
				TerritorySettlementIndex = -1,
				Attacker = SelectionScreensTests.AftermathGroup(0, 21, attackerTile, BattleResult.Victory, 5),
				Defender = SelectionScreensTests.AftermathGroup(1, 22, defenderTile, BattleResult.Defeat, 0),
			};
			Snapshots.BattleReportSnapshot.SetPresentationData(new BattleReportSnapshot.Data());
			NotificationBannerSnapshot.Data banner = Snapshots.NotificationBannerSnapshot.PresentationData;
			banner.Notifications.Add(aftermath);
			Snapshots.NotificationBannerSnapshot.SetPresentationData(banner);
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BattleAftermathPin>().Any(pin => pin.Shown), 10));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(UnityEngine.Object.FindObjectsOfType<BattleAftermathPin>().Single(pin => pin.Shown), "pinButton").Click();
			BattleAftermathScreen aftermathScreen = Screens.Window<BattleAftermathScreen>();
			Assert.True(GameFixture.RunUntil(() => aftermathScreen.Shown && !screen.Shown, 10));
			Assert.Equal(0, aftermathScreen.SelectedBattleAftermathContenderEmpireIndex);
			BattleAftermathScreen_Contender_ParticipantItem participant = Assert.Single(Screens.Field<System.Collections.Generic.List<BattleAftermathScreen_Contender_ParticipantItem>>(Screens.Field<object>(aftermathScreen, "contender"), "currentAftermathParticipantItems"));
			Assert.Equal(new SimulationEntityGUID(21), participant.ParticipantGUID);
			Assert.Single(Screens.Field<System.Collections.Generic.List<UnitItem2>>(participant, "currentUnitItems"));

			var bombardment = Snapshots.BombardmentAftermathSnapshot.PresentationData;
			var strike = new BombardmentAftermathInfo { BombardmentType = DamageActionType.Artillery, StrikeGUID = new SimulationEntityGUID(71), StrikerEmpireIndex = 1, StrikerEntityNameInfo = new EntityNameInfo { UserDefinedName = "Rams" }, AftermathPerEmpireCount = 2 };
			strike.AftermathPerEmpire = new[] { SelectionScreensTests.Bombarded(1, FixedPoint.One), SelectionScreensTests.Bombarded(0, FixedPoint.HalfOne) };
			bombardment.BombardmentAftermathInfo = new ArrayWithFrame<BombardmentAftermathInfo>(new[] { strike }, 1);
			bombardment.BombardmentAftermathStack = new ArrayWithFrame<BombardmentAftermathStack>(new[] { new BombardmentAftermathStack { PoolAllocationIndex = 0, TileIndex = attackerTile, AftermathAllocationIndexCount = 1, AftermathAllocationIndexes = new[] { 0 } } }, 1);
			Snapshots.BombardmentAftermathSnapshot.SetPresentationData(bombardment);
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BombardmentAftermathPin>().Any(pin => pin.Shown), 10));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(UnityEngine.Object.FindObjectsOfType<BombardmentAftermathPin>().Single(pin => pin.Shown), "pinButton").Click();
			BombardmentAftermathScreen bombardmentScreen = Screens.Window<BombardmentAftermathScreen>();
			Assert.True(GameFixture.RunUntil(() => bombardmentScreen.Shown, 10));
			Assert.Equal(1, bombardmentScreen.NumberOfAftermaths);
			Assert.Equal(0, bombardmentScreen.TargetBombardmentAftermathEmpireInfo.TargetEmpireIndex);
			Assert.Equal(FixedPoint.HalfOne, bombardmentScreen.TargetBombardmentAftermathEmpireInfo.TargetHealthAfter);
		}

		/// <summary>
		/// The bombard action of the army screen turns the selected army's cursor into its bombard cursor; over a target of
		/// the army's bombard action, the cursor asks the simulation for the bombardment's preview, and the bombard preview
		/// screen shows what the simulation answers: the attacking unit, each defender hit in the list of its kind, and which
		/// side is stronger than the other, each side's strength on the gauge.
		/// </summary>
		[Fact]
		public void TheBombardActionOfAnArmyShowsThePreviewThatTheSimulationAnswers()
		{
			int armyTile = (5 * InGame.Width) + 5;
			int targetTile = (5 * InGame.Width) + 7;
			GameSnapshot.Data data = Screens.NewGame(2);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, armyTile) }, 1);
			Screens.Enter(this.game, data);

			var army = Snapshots.ArmyCursorSnapshot.PresentationData;
			army.EntityGUID = new SimulationEntityGUID(21);
			army.MercenaryIndex = -1;
			army.GoToActionInfoIndex = -1;
			army.ArmyMissionIndex = -1;
			army.RansackInfoIndex = -1;
			army.TileIndex = armyTile;
			army.ArmyActions = new ArmyActionInfo[Enum.GetValues<ArmyActionType>().Max(type => (int)type) + 1];
			army.ArmyActions[(int)ArmyActionType.Bombard] = new ArmyActionInfo { ArmyAction = ArmyActionType.Bombard, IsValid = true, AvailableUnitsGUIDs = new[] { new SimulationEntityGUID(31) }, AvailableUnitsCount = 1, TargetsPositions = new[] { targetTile }, TargetsFailureFlags = new[] { ArmyActionFailureFlags.None }, TargetsCount = 1 };
			army.UnitInfo = new[] { SelectionScreensTests.Unit(31) };
			army.NumberOfUnits = 1;
			Snapshots.ArmyCursorSnapshot.SetPresentationData(army);
			SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.PresentationArmyEntities[0].transform.position, new WorldPosition(armyTile));
			ArmyScreen armyScreen = Screens.Window<ArmyScreen>();
			Assert.True(GameFixture.RunUntil(() => armyScreen.Shown, 10));

			Mercury.Tests.Session.PlayedSimulation.Answer<RequestBombardPreview>(request =>
			{
				request.FailureFlags = ArmyActionFailureFlags.None;
				request.AttackerCombatStrength = (FixedPoint)12;
				request.AttackerInvolvedUnitInfos = new[] { SelectionScreensTests.Unit(31) };
				request.DefenderEmpireIndex = 1;
				request.AntiAirSources = new[] { new RequestBombardPreview.AntiAirDefenderSource { TileIndex = targetTile, AntiAirCombatStrength = (FixedPoint)4 } };
				request.AntiAirSourcesCount = 1;
				request.Results = new[] { new RequestBombardPreview.BombardResultPreview { BombardTargetEntityType = BombardTargetEntityType.Military, EntityGUID = new SimulationEntityGUID(122), EmpireIndex = 1, EntityNameInfo = new EntityNameInfo { UserDefinedName = "Rams" }, TileIndex = targetTile, HealthRatio = 1f, HealthHitpoints = (FixedPoint)10, TotalHitPoints = (FixedPoint)10, HealthDamage = new Damage { MinimumDamage = (FixedPoint)3, MaximumDamage = (FixedPoint)5 } } };
				request.ResultsCount = 1;
			});
			Screens.Field<ArmyActionItem_Button>(Screens.Field<object>(armyScreen, "armyActionsPanel"), "bombardButton").Button.Click();
			Assert.True(GameFixture.RunUntil(() => PresentationRoot.PresentationCursorController.CurrentCursor is ArmyBombardCursor, 10));
			SelectionScreensTests.Hover(new WorldPosition(targetTile).ToVector3(), new WorldPosition(targetTile));
			BombardPreviewScreen preview = Screens.Window<BombardPreviewScreen>();
			Assert.True(GameFixture.RunUntil(() => preview.Shown, 10));
			var lists = Screens.Field<BombardPreviewScreen_DefenderEntityList[]>(Screens.Field<object>(preview, "defenderEntities"), "allDefenderEntityLists").Where(list => list.UITransform.VisibleSelf).ToArray();
			Assert.Equal(new[] { BombardTargetEntityType.Fortification, BombardTargetEntityType.Military, BombardTargetEntityType.District, BombardTargetEntityType.Settlement }, lists.Select(list => list.BombardTargetEntityType));
			Assert.EndsWith("(1)", Screens.Text(lists[1], "entityListTitle"));
			BombardPreviewScreen_DefenderEntityItem defender = Assert.Single(Screens.Field<System.Collections.Generic.List<BombardPreviewScreen_DefenderEntityItem>>(lists[1], "currentDefenderEntityItems"));
			Assert.Equal("Rams", Screens.Text(defender, "entityNameLabel"));
			Assert.Equal("12", Screens.Text(Screens.Field<object>(Screens.Field<object>(preview, "attackerUnitCard"), "combatStrength"), "statValueLabel"));
			Assert.Equal("%BattleOutcomeYourSideStronger", Screens.Text(preview, "strengthLabel"));
			Assert.Equal("4", Screens.Text(Screens.Field<object>(preview, "strengthGauge"), "rightLabel"));
		}

		/// <summary>
		/// What a bombardment did to an empire, as the simulation reports it: its health before and after, nothing lost.
		/// </summary>
		private static BombardmentAftermathEmpireInfo Bombarded(int empire, FixedPoint healthAfter)
		{
			return new BombardmentAftermathEmpireInfo { TargetEmpireIndex = empire, TargetHealthBefore = FixedPoint.One, TargetHealthAfter = healthAfter, Collections = new BombardmentAftermathUnitCollectionInfo[0], Districts = new BombardmentAftermathDistrictInfo[0], TargetLostTradeRoadInfos = new BombardmentAftermathTradeRoadInfo[0] };
		}

		/// <summary>
		/// A side of a battle's aftermath as the simulation reports it: its leading empire, the one contender of that
		/// empire with its army as the main participant, the side's result and the strength it kept.
		/// </summary>
		private static BattleGroupAftermathInfo AftermathGroup(int empire, ulong armyGuid, int tile, BattleResult result, int strength)
		{
			var participant = new ParticipantAftermathInfo { ParticipantGUID = new SimulationEntityGUID(armyGuid), EmpireIndex = empire, ParticipantRole = ParticipantRole.Main, CombatStrengthAfterBattle = strength, BattleUnitAftermathInfos = new[] { new BattleUnitAftermathInfo { EmpireIndex = empire, UnitGUID = new SimulationEntityGUID(armyGuid + 100), UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatioBefore = FixedPoint.One, HealthRatioAfter = result == BattleResult.Victory ? FixedPoint.One : FixedPoint.Zero, IsDead = result != BattleResult.Victory } } };
			return new BattleGroupAftermathInfo { LeaderEmpireIndex = empire, BattleResult = result, WorldPosition = new WorldPosition(tile), CombatStrengthBeforeBattle = 5, CombatStrengthAfterBattle = strength, HealthRatioBeforeBattle = FixedPoint.One, HealthRatioAfterBattle = strength > 0 ? FixedPoint.One : FixedPoint.Zero, BattleContenderAftermathInfos = new[] { new BattleContenderAftermathInfo { EmpireIndex = empire, ParticipantAftermathInfos = new[] { participant } } } };
		}

		/// <summary>
		/// A contender of a battle as the simulation reports it joining: its empire, its role and its one unit on its tile.
		/// </summary>
		private static BattleReportAction ContenderJoined(int empire, BattleGroupRoleType role, ulong unitGuid, int tile)
		{
			return new BattleReportAction
			{
				Type = BattleReportActionTypes.ContenderJoined,
				EmpireIndex = empire,
				AdditionalData = (int)role,
				BattleUnitInfo = new[] { new BattleReportUnitInfo { BattleUnitGuid = new SimulationEntityGUID(unitGuid), UnitGuid = new SimulationEntityGUID(unitGuid + 100), EmpireIndex = empire, UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, WorldPosition = new WorldPosition(tile), BattleUnitState = BattleUnitState.Participant, LockedByBattleOrderIndex = -1 } },
			};
		}

		/// <summary>
		/// The main participant of a contender as the simulation reports it joining: its army, holding the contender's unit.
		/// </summary>
		private static BattleReportAction ParticipantJoined(BattleReportAction contender, ulong armyGuid)
		{
			contender.Type = BattleReportActionTypes.ParticipantJoined;
			contender.EntityGUID = new SimulationEntityGUID(armyGuid);
			contender.ParticipantInfo = new ParticipantInfo { ParticipantGUID = contender.EntityGUID, ParticipantType = ParticipantType.Army, ParticipantRole = ParticipantRole.Main, EmpireIndex = contender.EmpireIndex, TileIndex = contender.BattleUnitInfo[0].WorldPosition.ToTileIndex(), BattleReportUnitInfos = contender.BattleUnitInfo };
			return contender;
		}

		/// <summary>
		/// A unit of the local empire as the simulation presents it in an army cursor's snapshot.
		/// </summary>
		private static UnitInfo Unit(ulong guid)
		{
			return new UnitInfo { SimulationEntityGUID = new SimulationEntityGUID(guid), UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, MercenaryIndex = -1, EntityName = new EntityNameInfo { DefinitionName = new StaticString("Unit_Archer") } };
		}

		/// <summary>
		/// The user's click on a thing of the world: the mouse goes over it, then its left button goes down and up.
		/// </summary>
		private static void Click(Vector3 position, WorldPosition tile)
		{
			SelectionScreensTests.Hover(position, tile);
			UnityEngine.Input.SetMouseButton(0, true);
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetMouseButton(0, false);
		}

		/// <summary>
		/// The mouse goes over a thing of the world, once the camera has settled, until the cursor highlights its tile.
		/// </summary>
		private static void Hover(Vector3 position, WorldPosition tile)
		{
			Camera camera = RenderContextAccess.GetInstance<CameraGraphicService>(0).Camera;
			Vector3 last = Vector3.one;
			Assert.True(GameFixture.RunUntil(() =>
			{
				bool still = camera.transform.position == last;
				last = camera.transform.position;
				return still;
			}, 20));
			Assert.True(GameFixture.RunUntil(() =>
			{
				UnityEngine.Input.SetMousePosition(camera.WorldToScreenPoint(position));
				return PresentationRoot.PresentationCursorController.CurrentHighlightedPosition == tile;
			}, 10));
		}
	}
}
