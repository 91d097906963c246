// Stand-in for the game's data ActionType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum ActionType
	{
		None = 0,
		InvalidType = 1,
		BuyDistrict = 2,
		BuyDistrictWithCulture = 3,
		BuyDistrictWithPopulation = 4,
		ResourceTakeShare = 5,
		Attack = 6,
		ArmyAddExternalParticipant = 7,
		AddOrReplaceItemInQueue = 8,
		Invalid = 9,
		BuyoutByMoney = 10,
		BuyoutByInfluence = 11,
		BuyoutByPopulation = 12,
		DeployUnitInBattle = 13,
		Undefined = 14,
		BuyoutInfluenceWithModifiedCost = 15,
		BuyoutGold = 16,
		BuyoutScience = 17,
		Empty = 18,
		SettlementBuyoutExploitationCost = 19,
		SettlementBuyoutInfluenceCost = 20,
		SettlementBuyoutPopulationCost = 21,
		Enqueue = 22,
		BuyDefinition = 23,
		BuyWithLuxuryDefinition = 24,
		BuyoutWithPopulation = 25,
		ForceConstructionMoney = 26,
		ForceConstructionInfluence = 27,
		ForceConstructionPopulation = 28,
		Queue = 29,
	}
}
