// Stand-in for the game's interop type UnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct UnitInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmySimulationEntityGUID;

		public bool AtSea;

		public Cyrotor.FixedPoint BaseStrength;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags CanBeRenamedFailureFlags;

		public Cyrotor.FixedPoint CombatStrength;

		public byte EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.Mercury.Interop.EntityStatusSummary EntityStatusSummary;

		public Cyrotor.FixedPoint HealCost;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.FixedPoint HealthRegen;

		public Cyrotor.FixedPoint Hitpoints;

		public bool IsSettler;

		public bool IsStealth;

		public int LeaderPriority;

		public int MercenaryIndex;

		public Cyrotor.FixedPoint MovementRatio;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int StrikeRadius;

		public Cyrotor.StaticString UnitDefinitionName;

		public Cyrotor.FixedPoint UpgradeCost;

		public Cyrotor.StaticString UpgradeDefinition;

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] UpgradeResourceAccessInfo;

		public Cyrotor.FixedPoint Upkeep;

		public int VeterancyLevel;

		public Cyrotor.StaticString VisualAffinityName;
	}
}
