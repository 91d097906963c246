// Stand-in for the game's interop type AffinityActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum AffinityActionType
	{
		None = 0,
		Ability = 1,
		AffinityBuilderIndustry = 2,
		AffinityCulturalInfluenceBomb = 3,
		AffinityCulturalSuperior = 4,
		AffinityFarmerBabyBoom = 5,
		AffinityFarmerSteal = 6,
		AffinityMerchantMoney = 7,
		AffinityMilitaristReservist = 8,
		ArmyStealTerritory = 9,
		BuilderMode = 10,
		DoubleProgressAndProduction = 11,
		Industry = 12,
		InfluenceBomb = 13,
		InvestInResourceDeposit = 14,
		RaiseSettlementReservistArmy = 15,
		Science = 16,
		ScientistMode = 17,
		ScientistToggleMode = 18,
		StealPopulationWithAffinity = 19,
		StealTerritory = 20,
	}
}
