// Stand-in for the game's interop type BattleReportUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleReportUnitInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGuid;

		public bool AtSea;

		public Cyrotor.FixedPoint AttackDamage;

		public int AttackRange;

		public Cyrotor.FixedPoint BaseStrength;

		public Cyrotor.StaticString BattleEntityDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleUnitGuid;

		public Cyrotor.Mercury.Simulation.BattleUnitState BattleUnitState;

		public bool CanAttack;

		public bool CanMove;

		public Cyrotor.FixedPoint CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.FixedPoint HealthMax;

		public Cyrotor.FixedPoint HealthRatio;

		Cyrotor.Mercury.Simulation.SimulationEntityGUID IInfoWithSimulationEntityGUID.SimulationEntityGUID
		{
			get
			{
				return this.UnitGuid;
			}
		}

		public bool IsBreachUnit;

		public bool IsDead;

		public bool IsDeployedAndIdle;

		public bool IsFortified;

		public bool IsImmobile;

		public bool IsRangedUnit;

		public bool IsStealth;

		public bool IsTurnFinished;

		public bool IsUndeployed;

		public Cyrotor.FixedPoint LandSpeed;

		public int LeaderPriority;

		public int LockedByBattleOrderIndex;

		public Cyrotor.FixedPoint MovementRatio;

		public Cyrotor.FixedPoint NavalSpeed;

		public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

		public Cyrotor.StaticString UnitDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGuid;

		public Cyrotor.StaticString UnitNavalTransportDefinitionName;

		public Cyrotor.Mercury.WorldPosition UnstackWorldPosition;

		public Cyrotor.FixedPoint Upkeep;

		public int VeterancyLevel;

		public Cyrotor.StaticString VisualAffinityName;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
