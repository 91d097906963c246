// Stand-in for the game's interop type ConstructionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ConstructionInfo
	{
		public Cyrotor.FixedPoint BuyoutCost;

		public bool CanAffordInfluenceBuyout;

		public bool CanAffordMoneyBuyout;

		public bool CanAffordPopulationBuyout;

		public bool CanAffordPopulationCost;

		public bool CanBeBoughtOutWithInfluence;

		public bool CanBeBoughtOutWithMoney;

		public bool CanBeBoughtOutWithPopulation;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags ComputeBuyoutFailureFlags(object arg0)
		{
			return default(Cyrotor.Mercury.Simulation.ConstructionFailureFlags);
		}

		public Cyrotor.StaticString ConstructibleDefinitionName;

		public int ConstructionFrame;

		public int EmpireIndex;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags FailureFlags;

		public Cyrotor.FixedPoint InfluenceBuyoutCost;

		public Cyrotor.StaticString InitialVisualAffinityName;

		public bool IsAllocated;

		public bool IsFrozen;

		public bool IsInQueue;

		public bool IsStarted;

		public int NumberOfProductionTurns;

		public int NumberOfRemainingProductionTurn;

		public int PoolAllocationIndex;

		public Cyrotor.FixedPoint PopulationBuyoutCost;

		public Cyrotor.FixedPoint PopulationCost;

		public Cyrotor.FixedPoint ProductionCost;

		public Cyrotor.Mercury.Data.Simulation.Costs.ProductionCostType ProductionCostType;

		public Cyrotor.FixedPoint ProductionGainInPercent;

		public Cyrotor.FixedPoint ProductionInvested;

		public Cyrotor.FixedPoint ProductionInvestedInPercent;

		public ulong SettlementSimulationEntityGUID;

		public int TileIndex;

		public Cyrotor.StaticString VisualAffinityName;
	}
}
