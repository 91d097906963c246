// Stand-in for the game's simulation type SimulationEntityExoticAbilityFlag.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum SimulationEntityExoticAbilityFlag
	{
		Conqueror = 1 << 0,
		HasFlag = 1 << 1,
	}
}
