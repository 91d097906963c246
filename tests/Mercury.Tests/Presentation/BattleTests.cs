using System.Linq;
using Cyrotor;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Mercury.Tests.InGameUI;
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
		/// pawn, whose definition the pawn manager holds and which hands it its entry to be drawn each frame, and the local
		/// unit's deployment, whose tile feedback plays; a wait for any of the target's sub pawns to be hit does not end while
		/// none is. Then the first round, in which the local archers shoot at the other
		/// empire's: the attack gets its fight choreography, whose steps play on the pawns (they wait for the pawns, the
		/// archer turns to its target, the ranged attack is prepared); the archer's simple attack fires its arrow at the
		/// target, and the frames fly it: its trail and impact go to the effects' particle adder, it leaves the projectile
		/// manager, and the choreography, which waits for its flight, goes on. Neither the pawns nor the tile feedback throw.
		/// </summary>
		[Fact]
		public void ABattleOfTheSnapshotGetsItsPresentationAndUnits()
		{
			int attackerTile = (5 * InGame.Width) + 5;
			int defenderTile = (5 * InGame.Width) + 6;
			InGame.Start(this.game, InGame.NewGame(2));
			var exceptions = new System.Collections.Generic.List<string>();
			UnityEngine.Application.LogCallback onLog = (condition, stackTrace, type) =>
			{
				if (type == UnityEngine.LogType.Exception && (stackTrace.Contains("PresentationSubPawn") || stackTrace.Contains("PresentationTileFeedbackController")))
				{
					exceptions.Add(condition + stackTrace);
				}
			};
			UnityEngine.Application.logMessageReceived += onLog;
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
					new BattleReportAction { Type = BattleReportActionTypes.BattleUnitConfirmDeployment, EmpireIndex = 0, BattleUnitInfo = new[] { BattleTests.Unit(0, 41, attackerTile) } },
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
			Assert.Equal(2, PawnManager.Instance.PawnEntryCount);
			Assert.True(Screens.Field<int>(PresentationRoot.PresentationTileFeedbackController, "maxIndex") > 0);

			BattleReportUnitInfo archer = BattleTests.Unit(0, 41, attackerTile);
			BattleReportUnitInfo target = BattleTests.Unit(1, 42, defenderTile);
			target.AttackDamage = FixedPoint.One / 2;
			target.HealthRatio = FixedPoint.One / 2;
			report.BattleActions = report.BattleActions.Concat(new[]
			{
				new BattleReportAction { Type = BattleReportActionTypes.NewRound, BattleUnitInfo = new[] { BattleTests.Unit(0, 41, attackerTile), BattleTests.Unit(1, 42, defenderTile) } },
				new BattleReportAction { Type = BattleReportActionTypes.StartEmpireRound, EmpireIndex = 0 },
				new BattleReportAction { Type = BattleReportActionTypes.BattleUnitAttack, EmpireIndex = 0, BattleOrderIndex = 0, AdditionalData = 42, BattleUnitInfo = new[] { archer, target } },
			}).ToArray();
			report.BattleActionCount = report.BattleActions.Length;
			reports[0] = report;
			reports.BattleOrderInfo = new BattleOrderInfo { Data = new[] { new BattleOrderInfo { BattleGUID = battle.BattleGuid, BattleOrderStatus = BattleOrderStatus.Executing } }, Length = 1 };
			Snapshots.BattleReportSnapshot.SetPresentationData(reports);
			PresentationChoreographyController choreography = PresentationRoot.PresentationChoreographyController;
			PresentationPawn attackerPawn = battle.AllUnits[0].PresentationUnit.Pawns[0];
			PresentationPawn defenderPawn = battle.AllUnits[1].PresentationUnit.Pawns[0];
			Assert.True(UnityEngine.Vector3.Angle(attackerPawn.Transform.forward, defenderPawn.Transform.position - attackerPawn.Transform.position) > 45f);
			bool hitReached = false;
			PawnActionComplete onHit = pawn => hitReached = true;
			defenderPawn.DoWaitForAnimationState(AnimationVariableNames.TagHit, defenderPawn.SubPawns, onHit, PawnAnimationCapability.None, TagMatchType.CurrentState, false);
			Assert.False(hitReached);
			defenderPawn.RemoveWaitForAnimationState(onHit);
			Assert.True(GameFixture.RunUntil(() => choreography.GetPresentationChoreographyActionContainer(new SimulationEntityGUID(41))?.ChoreographyActions.OfType<UnitActionRangedFightSequence>().Single().ActionStatus == Cyrotor.Mercury.Presentation.ActionStatus.Running, 30));
			PresentationChoreographyActionContainer fight = choreography.GetPresentationChoreographyActionContainer(new SimulationEntityGUID(41));
			PresentationUnitsFightData fightData = battle.AllUnits[0].FightData;
			Assert.Equal(battle.BattleGuid, fight.BattleGUID);
			Assert.All(fight.ChoreographyActions.TakeWhile(action => !(action is UnitActionRangedFightSequence)), action => Assert.Equal(Cyrotor.Mercury.Presentation.ActionStatus.Ended, action.ActionStatus));
			Assert.True(UnityEngine.Vector3.Angle(attackerPawn.Transform.forward, defenderPawn.Transform.position - attackerPawn.Transform.position) < 1f);

			PawnRangedFightSequence shot = choreography.RangedFightSequencesByPawn[attackerPawn];
			Assert.True(GameFixture.RunUntil(() => shot.FirstProjectileDuration > 0f, 10));
			Assert.True(UnityEngine.Vector3.Distance(shot.FirstProjectileDestination, defenderPawn.Transform.position) < 2f);
			var particles = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.Fx.IFxManager>().GetFxComponent<Cyrotor.Mercury.Fx.FxComponentShurikenNewParticleAdder>();
			int particleCount = particles.AddedParticleCount;
			Assert.Equal(1, Screens.Field<int>(PresentationProjectileManager.Instance, "projectilesCount"));
			Assert.True(GameFixture.RunUntil(() => Screens.Field<int>(PresentationProjectileManager.Instance, "projectilesCount") == 0, 10));
			Assert.True(particles.AddedParticleCount >= particleCount + 2);
			Assert.True(GameFixture.RunUntil(() => fightData.HasUISynchronizationPointBeenReached, 10));
			UnityEngine.Application.logMessageReceived -= onLog;
			Assert.Empty(exceptions);
		}

		private static BattleReportUnitInfo Unit(int empire, ulong unitGuid, int tile)
		{
			return new BattleReportUnitInfo { BattleUnitGuid = new SimulationEntityGUID(unitGuid), UnitGuid = new SimulationEntityGUID(unitGuid + 100), EmpireIndex = empire, UnitDefinitionName = new StaticString("Unit_Archer"), HealthRatio = FixedPoint.One, AttackRange = 2, IsRangedUnit = true, WorldPosition = new WorldPosition(tile), BattleUnitState = BattleUnitState.Participant };
		}

		private static BattleReportAction ContenderJoined(int empire, ulong unitGuid, int tile)
		{
			return new BattleReportAction
			{
				Type = BattleReportActionTypes.ContenderJoined,
				EmpireIndex = empire,
				BattleUnitInfo = new[] { BattleTests.Unit(empire, unitGuid, tile) },
			};
		}
	}
}
