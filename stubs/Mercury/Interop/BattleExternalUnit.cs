// Stand-in for the game's interop type BattleExternalUnit.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleExternalUnit
	{
		public object BaseStrength;

		public object CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.Mercury.Interop.EntityStatusSummary EntityStatusSummary;

		public object HealthRatio;

		public int LeaderPriority;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitCollectionGuid;

		public Cyrotor.StaticString UnitDefinition;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGuid;

		public object Upkeep;

		public int VeterancyLevel;

	}
}
