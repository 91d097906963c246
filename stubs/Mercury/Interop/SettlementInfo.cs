// Stand-in for the game's interop type SettlementInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SettlementInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Interop.AwakeState AwakeState;

		public Cyrotor.StaticString BestSimulationStatusCategory;

		public Cyrotor.Mercury.Simulation.FailureFlags CanAbsorbAnyCitiesFailures;

		public Cyrotor.Mercury.Simulation.FailureFlags CanAttachAnyTerritoryFailures;

		public Cyrotor.Mercury.Simulation.FailureFlags CanBeAttachedToAnyCityFailures;

		public Cyrotor.Mercury.Interop.CityFlags CityFlags;

		public int CreationFrame;

		public int CulturalOsmosisEventIndex;

		public Cyrotor.Mercury.Interop.ConstructionInfo CurrentConstructionInfo;

		public int DistanceWithCapital;

		public int EmpireIndex;

		public int EntityName;

		public int ExtensionDistrictsCount;

		public Cyrotor.StaticString FactionDefinitionName;

		public static class Flags
		{
			public const Cyrotor.Mercury.Interop.CityFlags None = Cyrotor.Mercury.Interop.CityFlags.None;
			public const Cyrotor.Mercury.Interop.CityFlags Economical = Cyrotor.Mercury.Interop.CityFlags.Economical;
			public const Cyrotor.Mercury.Interop.CityFlags FocusIndustry = Cyrotor.Mercury.Interop.CityFlags.FocusIndustry;
			public const Cyrotor.Mercury.Interop.CityFlags FocusScience = Cyrotor.Mercury.Interop.CityFlags.FocusScience;
			public const Cyrotor.Mercury.Interop.CityFlags NoMoreQueuableProject = Cyrotor.Mercury.Interop.CityFlags.NoMoreQueuableProject;
			public const Cyrotor.Mercury.Interop.CityFlags UnderAttack = Cyrotor.Mercury.Interop.CityFlags.UnderAttack;
			public const Cyrotor.Mercury.Interop.CityFlags UrbanCenter = Cyrotor.Mercury.Interop.CityFlags.UrbanCenter;
		}

		public Cyrotor.FixedPoint Fortification;

		public ulong InitiatorSimulationEntityGUID;

		public bool IsBesieged;

		public bool IsCapital;

		public bool IsCaptured;

		public byte OriginalEmpireIndex;

		public Cyrotor.Mercury.Interop.SettlementPollutionInfo PollutionInfo;

		public int PoolAllocationIndex;

		public Cyrotor.FixedPoint Population;

		public Cyrotor.FixedPoint ProductionNet;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public int SiegeInfoIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int TerritoryCount;

		public int TileIndex;

		public int TotalPopulation;

		public int TradeRoadCount;

		public int[] TradeRoadIndexes;

		public bool TryGetValidTerritoryPollutionInfoIndex(int arg0, out int arg1)
		{
			arg1 = default(int);
			return default(bool);
		}
	}
}
