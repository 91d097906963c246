// Stand-in for the game's interop type UnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnitInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmySimulationEntityGUID;

		public bool AtSea;

		public object BaseStrength;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags CanBeRenamedFailureFlags;

		public object CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.Mercury.Interop.EntityStatusSummary EntityStatusSummary;

		public Cyrotor.Mercury.FixedPoint HealthRatio;

		public object HealthRegen;

		public Cyrotor.Mercury.FixedPoint Hitpoints;

		public bool IsSettler;

		public bool IsStealth;

		public int LeaderPriority;

		public int MercenaryIndex;

		public Cyrotor.Mercury.FixedPoint MovementRatio;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public int StrikeRadius;

		public Cyrotor.StaticString UnitDefinitionName;

		public Cyrotor.Mercury.FixedPoint UpgradeCost;

		public Cyrotor.StaticString UpgradeDefinition;

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] UpgradeResourceAccessInfo;

		public object Upkeep;

		public Cyrotor.Mercury.FixedPoint VeterancyLevel;

	}
}
