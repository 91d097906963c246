// Stand-in for the game's interop type AvailableConstructionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableConstructionInfo
	{
		public Cyrotor.FixedPoint BuyoutCost;

		public bool CanAffordInfluenceBuyout;

		public bool CanAffordMoneyBuyout;

		public bool CanAffordPopulationBuyout;

		public bool CanBeBoughtOutWithMoney;

		public bool CanBeBoughtOutWithPopulation;

		public bool CanOnlyBeBoughtOutWithInfluence;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags ComputeBuyoutFailureFlags(object arg0)
		{
			return default(Cyrotor.Mercury.Simulation.ConstructionFailureFlags);
		}

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags ComputeFailureFlagsWithEnqueue()
		{
			return default(Cyrotor.Mercury.Simulation.ConstructionFailureFlags);
		}

		public Cyrotor.StaticString ConstructibleDefinitionName;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.UIAvailableConstructionFlags Flag;

		public Cyrotor.FixedPoint InfluenceBuyoutCost;

		public bool IsTrainStation;

		public Cyrotor.FixedPoint MinimalPopulationPrerequisite;

		public int NumberOfProductionTurns;

		public Cyrotor.FixedPoint PopulationBuyoutCost;

		public Cyrotor.FixedPoint ProductionCost;

		public Cyrotor.Mercury.Data.Simulation.Costs.ProductionCostType ProductionCostType;

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] ResourceAccessInfo;
	}
}
