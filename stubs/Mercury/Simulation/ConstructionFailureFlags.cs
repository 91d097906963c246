// Stand-in for the game's simulation type ConstructionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum ConstructionFailureFlags : long
	{
		None = 0,
		All = 1L << 0,
		AlreadyQueued = 1L << 1,
		ApplyTownQueueItemNotEnoughCulture = 1L << 2,
		ApplyTownQueueItemNotEnoughMoney = 1L << 3,
		ApplyTownQueueItemNotEnoughPopulation = 1L << 4,
		ArmyStabilityRequired = 1L << 5,
		BlockScientificVictory = 1L << 6,
		CityTooCloseCity = 1L << 7,
		CityTooCloseEmpire = 1L << 8,
		ColonyStabilityRequired = 1L << 9,
		FactionTraitBlock = 1L << 10,
		GenerateFailures = 1L << 11,
		InfluenceCost = 1L << 12,
		LimitedEmpireResource = 1L << 13,
		MaxCitiesReached = 1L << 14,
		MissingOrBlockedAbility = 1L << 15,
		MissingResearchEra = 1L << 16,
		MissingResource = 1L << 17,
		MissingResourceCategory = 1L << 18,
		MissingResourceProduction = 1L << 19,
		MissingResourceReserve = 1L << 20,
		Money = 1L << 21,
		NoTradeRoute = 1L << 22,
		NodeNotAvailableToConstruct = 1L << 23,
		NotEnoughSettlementStability = 1L << 24,
		Population = 1L << 25,
		PopulationLimitHit = 1L << 26,
		ProductionAllocationApplyTownQueueItemReachedStabilityMaximumLimit = 1L << 27,
		ProductionAllocationApplyTownQueueItemReachedStabilityMaximumOrMinimumLimit = 1L << 28,
		ProhibitedCondition = 1L << 29,
		RequiresLuxury = 1L << 30,
		SelectionConstructibleHasPopulationPrerequisite = 1L << 31,
		SelectionEmpireDoesNotHaveEnoughInfluence = 1L << 32,
		SelectionEmpireDoesNotHaveEnoughMoney = 1L << 33,
		SelectionMissingAvailablesResource = 1L << 34,
		SelectionSettlementDoesNotHaveEnoughPopulation = 1L << 35,
		SettlementHoused = 1L << 36,
	}
}
