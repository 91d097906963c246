// Stand-in for the game's interop type CulturalOsmosisEventInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalOsmosisEventInfo
	{
		public Cyrotor.StaticString CivicChoiceName;

		public Cyrotor.FixedPoint DiscardScienceBoost;

		public System.Enum EventType;

		public Cyrotor.StaticString ItemName;

		public int PoolAllocationIndex;

		public int ProposingEmpireIndex;

		public Cyrotor.Mercury.Simulation.FailureFlags PurchaseFailureFlags;

		public object PurchaseMoneyCost;

		public int ReceivingEmpireIndex;

		public ulong SettlementSimulationEntityGUID;

		public static object Type;
	}
}
