// Stand-in for the game's interop type SquadronInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SquadronInfo
	{
		public int[] AirUnitIndexes;

		public int AircraftCarrierArmyIndex;

		public Cyrotor.Mercury.Interop.AwakeState AwakeState;

		public Cyrotor.Mercury.FixedPoint CombatStrength;

		public int EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.Mercury.FixedPoint HealthRatio;

		public Cyrotor.Mercury.FixedPoint HealthRegen;

		public bool IsInAction;

		public bool IsLockedByAirStrike;

		public bool IsLockedByBattle;

		public Cyrotor.StaticString LeaderUnitDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID LeaderUnitGUID;

		public Cyrotor.Mercury.FixedPoint MovementRatio;

		public int NumberOfUnits;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public int TerritoryIndex;

		public int TileIndex;

		public Cyrotor.Mercury.FixedPoint Upkeep;

	}
}
