// Stand-in for the game's interop type BattleExternalUnit.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleExternalUnit : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.FixedPoint BaseStrength;

		public Cyrotor.FixedPoint CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.Mercury.Interop.EntityStatusSummary EntityStatusSummary;

		public Cyrotor.FixedPoint HealthRatio;

		Cyrotor.Mercury.Simulation.SimulationEntityGUID IInfoWithSimulationEntityGUID.SimulationEntityGUID
		{
			get
			{
				return this.UnitGuid;
			}
		}

		public int LeaderPriority;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitCollectionGuid;

		public Cyrotor.StaticString UnitDefinition;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGuid;

		public Cyrotor.FixedPoint Upkeep;

		public int VeterancyLevel;
	}
}
