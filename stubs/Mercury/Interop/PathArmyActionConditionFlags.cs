// Stand-in for the game's interop type PathArmyActionConditionFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum PathArmyActionConditionFlags
	{
		None = 0,
		AlreadyAtWarAccepted = 1 << 0,
		IsAction = 1 << 1,
		RansackDestroyAccepted = 1 << 2,
		SiegeBreakAccepted = 1 << 3,
	}
}
