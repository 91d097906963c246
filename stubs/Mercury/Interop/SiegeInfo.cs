// Stand-in for the game's interop type SiegeInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SiegeInfo
	{
		public bool AnySiegeEngineUnlocked;

		public int BesiegerEmpireIndex;

		public int DefenderEmpireIndex;

		public Cyrotor.StaticString FortificationImprovementDefinitionName;

		public Cyrotor.StaticString MilitiaDefinitionName;

		public static Cyrotor.FixedPoint MilitiaFatigueMax;

		public Cyrotor.FixedPoint MilitiaFatigueNet;

		public Cyrotor.FixedPoint MilitiaFatigueStock;

		public static Cyrotor.StaticString NoFortificationImprovementDefinitionName;

		public int PoolAllocationIndex;

		public int SettlementEntityName;

		public int SettlementFortification;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGuid;

		public ulong SiegeGuid;

		public Cyrotor.Mercury.Interop.SiegeStates SiegeState;

		public Cyrotor.FixedPoint SiegeWorksMax;

		public Cyrotor.FixedPoint SiegeWorksNet;

		public Cyrotor.FixedPoint SiegeWorksStock;
	}
}
