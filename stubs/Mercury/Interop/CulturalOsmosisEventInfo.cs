// Stand-in for the game's interop type CulturalOsmosisEventInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalOsmosisEventInfo
	{
		public Cyrotor.StaticString CivicChoiceName;

		public Cyrotor.FixedPoint DiscardScienceBoost;

		public Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo.Type EventType;

		public Cyrotor.StaticString ItemName;

		public int PoolAllocationIndex;

		public int ProposingEmpireIndex;

		public Cyrotor.Mercury.Simulation.FailureFlags PurchaseFailureFlags;

		public Cyrotor.FixedPoint PurchaseMoneyCost;

		public int ReceivingEmpireIndex;

		public ulong SettlementSimulationEntityGUID;

		public enum Type
		{
			None = 0,
			AdoptSocialPolicy = 1,
			CivicsShakedown = 2,
			Pillaging = 3,
			ProposeCivicsShakedown = 4,
			ScientificOsmosis = 5,
			StealingKnowledge = 6,
			TechSale = 7,
			TechTrade = 8,
			TechnologyForSale = 9,
		}
	}
}
