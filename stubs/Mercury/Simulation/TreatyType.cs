// Stand-in for the game's simulation type TreatyType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum TreatyType
	{
		Accord = 0,
		Cooperation = 1,
		DefendedPact = 2,
		DefensivePact = 3,
		EndCrisisTreaty = 4,
		PeaceTreaty = 5,
		Surrender = 6,
		Vassalization = 7,
	}
}
