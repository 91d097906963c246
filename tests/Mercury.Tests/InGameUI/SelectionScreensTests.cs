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
		/// presents. A click on the empire's army then selects it: the army screen takes the settlement screen's place and
		/// shows an item for each unit that the army cursor's snapshot presents.
		/// </summary>
		[Fact]
		public void AClickOnASettlementThenOnAnArmyOpensTheirScreens()
		{
			int cityTile = (5 * InGame.Width) + 3;
			GameSnapshot.Data data = Screens.NewGame();
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = cityTile, EmpireIndex = 0, SiegeInfoIndex = -1 } }, 1);
			data.LocalEmpireInfo.DistrictInfo = new ArrayWithFrame<DistrictInfo>(new[] { new DistrictInfo { SimulationEntityGUID = new SimulationEntityGUID(12), SettlementSimulationEntityGUID = 11, TileIndex = cityTile, EmpireIndex = 0, DistrictDefinitionName = new StaticString("Extension_Base_CityCenter"), IsAllocated = true, IsMainBorough = true, HealthRatio = 1f, DistrictType = Cyrotor.Mercury.Terrain.DistrictTypes.Central } }, 1);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			Screens.Enter(this.game, data);

			var settlement = (SettlementCursorSnapshot.Data)Screens.Allocate(Snapshots.SettlementCursorSnapshot.PresentationData);
			settlement.SettlementGUID = new SimulationEntityGUID(11);
			settlement.EmpireIndex = 0;
			settlement.EntityName = new EntityNameInfo { UserDefinedName = "Aspar" };
			settlement.SettlementActionInfos = new SettlementActionInfo[Enum.GetValues<SettlementActionType>().Max(type => (int)type) + 1];
			Snapshots.SettlementCursorSnapshot.SetPresentationData(settlement);
			SelectionScreensTests.Click(PresentationRoot.PresentationEntityFactoryController.DistrictPresentationEntities.Select(access => access.Entity).Single(entity => entity != null).transform.position, new WorldPosition(cityTile));
			SettlementScreen settlementScreen = Screens.Window<SettlementScreen>();
			Assert.True(GameFixture.RunUntil(() => settlementScreen.Shown, 10));
			Assert.Equal("Aspar", Screens.Text(Screens.Field<object>(settlementScreen, "headerPanel"), "settlementNameLabel"));

			var army = (ArmyCursorSnapshot.Data)Screens.Allocate(Snapshots.ArmyCursorSnapshot.PresentationData);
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
		}

		/// <summary>
		/// The management banner's settlements toggle opens the all-settlements window, which lists each settlement that its
		/// snapshot presents with its population.
		/// </summary>
		[Fact]
		public void TheManagementBannerOpensTheListOfSettlements()
		{
			GameSnapshot.Data data = Screens.NewGame();
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = (5 * InGame.Width) + 3, EmpireIndex = 0, SiegeInfoIndex = -1 } }, 1);
			data.EmpireInfo[0].SortedSettlementGUIDsLength = 1;
			data.LocalEmpireInfo.SortedSettlementGUIDs = new[] { new SimulationEntityGUID(11) };
			data.LocalEmpireInfo.SortedSettlementGUIDsLength = 1;
			Screens.Enter(this.game, data);

			var settlements = (AllSettlementsWindowSnapshot.Data)Screens.Allocate(Snapshots.AllSettlementsWindowSnapshot.PresentationData);
			settlements.LocalSettlementInfo = new[] { new AdvancedSettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = (5 * InGame.Width) + 3, SettlementStatus = Cyrotor.Mercury.Data.Simulation.SettlementStatuses.City, Population = 7, PopulationLimit = 9 } };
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
		}

		/// <summary>
		/// A battle that the local empire's army starts against another empire's army comes in the battle report snapshot:
		/// once the simulation asks the attacker to confirm it, the battle is selected and the battle screen shows it, with
		/// the attacker's objective (eliminate all).
		/// </summary>
		[Fact]
		public void ABattleOfTheSnapshotShowsTheBattleScreen()
		{
			int attackerTile = (5 * InGame.Width) + 5;
			int defenderTile = (5 * InGame.Width) + 6;
			GameSnapshot.Data data = Screens.NewGame();
			data.NumberOfMajorEmpires = 2;
			data.EmpireInfo = new[] { data.EmpireInfo[0], data.EmpireInfo[0] };
			data.EmpireInfo[1].SimulationEntityGuid = new SimulationEntityGUID(101);
			data.EmpireInfo[1].IsControlledByHuman = false;
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, attackerTile), InGame.Army(22, defenderTile) }, 1);
			data.ArmyInfo.Data[1].EmpireIndex = 1;
			Screens.Enter(this.game, data);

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
				BattleUnitInfo = new[] { new BattleReportUnitInfo { BattleUnitGuid = new SimulationEntityGUID(unitGuid), UnitGuid = new SimulationEntityGUID(unitGuid + 100), EmpireIndex = empire, UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, WorldPosition = new WorldPosition(tile), BattleUnitState = BattleUnitState.Participant } },
			};
		}

		/// <summary>
		/// A unit of the local empire as the simulation presents it in an army cursor's snapshot.
		/// </summary>
		private static UnitInfo Unit(ulong guid)
		{
			return new UnitInfo { SimulationEntityGUID = new SimulationEntityGUID(guid), UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, MercenaryIndex = -1, EntityName = new EntityNameInfo { DefinitionName = new StaticString("Unit_Archer") } };
		}

		/// <summary>
		/// The user's click on a thing of the world: the mouse goes over it (once the camera has settled, until the cursor
		/// highlights its tile), then its left button goes down and up.
		/// </summary>
		private static void Click(Vector3 position, WorldPosition tile)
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
			UnityEngine.Input.SetMouseButton(0, true);
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetMouseButton(0, false);
		}
	}
}
