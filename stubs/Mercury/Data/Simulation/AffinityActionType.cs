// Stand-in for the game's data AffinityActionType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum AffinityActionType
	{
		None = 0,
		ScientistToggleMode = 1,
		AffinityMerchantMoney = 2,
		AffinityBuilderIndustry = 3,
		AffinityMilitaristReservist = 4,
		AffinityCulturalSuperior = 5,
		AffinityCulturalInfluenceBomb = 6,
		AffinityFarmerSteal = 7,
		AffinityFarmerBabyBoom = 8,
		StealTerritory = 9,
		DoubleProgressAndProduction = 10,
		Ability = 11,
		ArmyStealTerritory = 12,
		InvestInResourceDeposit = 13,
		RaiseSettlementReservistArmy = 14,
		ScientistMode = 15,
		StealPopulationWithAffinity = 16,
		BuilderMode = 17,
		InfluenceBomb = 18,
		Science = 19,
		Industry = 20,
	}
}
