// Stand-in for the game's interop type SiegeStates.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SiegeStates
	{
		None = 0,
		Counterattack = 1,
		SiegeEnded = 2,
		Sieged = 3,
		Sieging = 4,
		WallBreached = 5,
	}
}
