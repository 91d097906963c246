// Stand-in for the game's simulation type SimulationEntityExoticAbilityFlag.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum SimulationEntityExoticAbilityFlag
	{
		None = 0,
		Conqueror = 1 << 0,
		AlwaysHasMaxCulturalProximityToMinorEmpire = 1 << 1,
		BonusPublicOrderOnBuildingComplete = 1 << 2,
		CanClaimWonders = 1 << 3,
		CanTrespass = 1 << 4,
		ProvideTradeToForeignEmpire = 1 << 5,
		CulturalProximityBoeingWithYou = 1 << 6,
	}
}
