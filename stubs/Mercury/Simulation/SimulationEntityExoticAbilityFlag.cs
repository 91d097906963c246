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
		HasFlag = 1 << 1,
		ProvideTradeToForeignEmpire = 1 << 2,
		AlwaysHasMaxCulturalProximityToMinorEmpire = 1 << 3,
		BonusPublicOrderOnBuildingComplete = 1 << 4,
		CulturalProximityBoeingWithYou = 1 << 5,
		CanTrespass = 1 << 6,
		CanClaimWonders = 1 << 7,
	}
}
