// Stand-in for the game's interop type AffinityActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum AffinityActionFailureFlags
	{
		None = 0,
		AttractConvert = 1 << 0,
		AttractExhausted = 1 << 1,
		AttractHatred = 1 << 2,
		AttractLevelUp = 1 << 3,
		Cooldown = 1 << 4,
		MissingTrait = 1 << 5,
		MoneyCost = 1 << 6,
		NoTerritorySelected = 1 << 7,
		NotCompatibleWithArmy = 1 << 8,
		NotCompatibleWithFaction = 1 << 9,
		NotEnoughCultureCost = 1 << 10,
		NotEnoughInfluenceCost = 1 << 11,
		NotEnoughPopulation = 1 << 12,
		NotEnoughPopulationCost = 1 << 13,
		NotPlanetaryAffinity = 1 << 14,
		UnderCooldown = 1 << 15,
	}
}
