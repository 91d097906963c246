// Stand-in for the game's interop type DistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DistrictInfo : IInfoWithSimulationEntityGUID
	{
		public int ConstructionFrame;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.Mercury.Interop.DistrictStatus DistrictStatus;

		public Cyrotor.Mercury.Terrain.DistrictTypes DistrictType;

		public byte EmpireIndex;

		public int EraIndex;

		public Cyrotor.Mercury.Data.Simulation.FIMSFlags ExploitFIMS;

		public bool ExtractResource;

		public int FortificationBonus;

		public float FortificationHealthRatio;

		public int FortificationLevel;

		public bool HasConstructionOver;

		public float HealthRatio;

		public Cyrotor.StaticString InitialVisualAffinityName;

		public bool IsAllocated;

		public bool IsFortified;

		public bool IsMainBorough;

		public float PollutionNet;

		public int PoolAllocationIndex;

		public int SettlementPoolIndex;

		public ulong SettlementSimulationEntityGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int TileIndex;

		public Cyrotor.StaticString VisualAffinityName;

		public int VisualLevel;
	}
}
