// Stand-in for the game's interop type ArmyActionFailureFlags_Part2.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ArmyActionFailureFlags_Part2
	{
		BlitzEnergyDepleted = 1 << 0,
		BlitzEnergyMissing = 1 << 1,
		NotEnoughRevealedTilesOnCampArea = 1 << 2,
		NotEnoughRevealedTilesOnForestArea = 1 << 3,
	}
}
