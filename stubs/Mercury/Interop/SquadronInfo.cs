// Stand-in for the game's interop type SquadronInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SquadronInfo : IInfoWithSimulationEntityGUID
	{
		public SquadronInfo()
		{
			this = (SquadronInfo)Snapshot.Blank(this);
		}

		public int[] AirUnitIndexes;

		public int AircraftCarrierArmyIndex;

		public Cyrotor.Mercury.Interop.AwakeState AwakeState;

		public Cyrotor.FixedPoint CombatStrength;

		public byte EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.FixedPoint HealthRegen;

		public bool IsInAction;

		public bool IsLockedByAirStrike;

		public bool IsLockedByBattle;

		public Cyrotor.StaticString LeaderUnitDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID LeaderUnitGUID;

		public Cyrotor.FixedPoint MovementRatio;

		public int NumberOfUnits;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int TerritoryIndex;

		public int TileIndex;

		public Cyrotor.FixedPoint Upkeep;
	}
}
