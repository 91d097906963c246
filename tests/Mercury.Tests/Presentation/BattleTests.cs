using System.Linq;
using Cyrotor;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Xunit;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.Presentation
{
	/// <summary>
	/// In a started game, a battle that the simulation reports.
	/// </summary>
	[Collection("Game")]
	public class BattleTests
	{
		private readonly GameFixture game;

		public BattleTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// A battle between the local empire and another in the battle report snapshot gets its battle presentation, which
		/// plays the report's actions: its arena, its start and its contenders, each with its battle unit and the unit's
		/// pawn, whose definition the pawn manager holds.
		/// </summary>
		[Fact]
		public void ABattleOfTheSnapshotGetsItsPresentationAndUnits()
		{
			int attackerTile = (5 * InGame.Width) + 5;
			int defenderTile = (5 * InGame.Width) + 6;
			InGame.Start(this.game, InGame.NewGame(2));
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
					BattleTests.ContenderJoined(0, 41, attackerTile),
					BattleTests.ContenderJoined(1, 42, defenderTile),
				},
			};
			report.BattleActionCount = report.BattleActions.Length;
			var reports = new BattleReportSnapshot.Data { BattleReportCount = 1 };
			reports[0] = report;
			Snapshots.BattleReportSnapshot.SetPresentationData(reports);

			var battles = (PresentationBattleController)PresentationRoot.PresentationBattleReportController;
			Assert.True(battles.TryGetBattle(new SimulationEntityGUID(31), out PresentationBattle battle));
			Assert.True(GameFixture.RunUntil(() => battle.CurrentBattleState == PresentationBattleStatus.Started, 10));
			GameFixture.RunFrames(2);
			Assert.True(battles.TryGetBattle(new SimulationEntityGUID(31), out PresentationBattle running));
			Assert.Same(battle, running);
			Assert.Equal(3, battle.MaximumRoundCount);
			Assert.Same(battle, battles.GetBattleAt(new WorldPosition(defenderTile)));
			Assert.Equal(2, battle.Contenders.Length);
			Assert.Equal(new[] { 41UL, 42UL }, battle.AllUnits.Select(unit => unit.SimulationEntityGuid));
			Assert.All(battle.AllUnits, unit => Assert.True(unit.PresentationUnit.IsLoaded));
			Assert.All(battle.AllUnits, unit => Assert.Single(unit.PresentationUnit.Pawns));
			Assert.Equal(1, PawnManager.Instance.PawnDescriptorCount);
		}

		private static BattleReportAction ContenderJoined(int empire, ulong unitGuid, int tile)
		{
			return new BattleReportAction
			{
				Type = BattleReportActionTypes.ContenderJoined,
				EmpireIndex = empire,
				BattleUnitInfo = new[] { new BattleReportUnitInfo { BattleUnitGuid = new SimulationEntityGUID(unitGuid), UnitGuid = new SimulationEntityGUID(unitGuid + 100), EmpireIndex = empire, UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, WorldPosition = new WorldPosition(tile), BattleUnitState = BattleUnitState.Participant } },
			};
		}
	}
}
