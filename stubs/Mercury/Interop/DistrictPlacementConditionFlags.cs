// Stand-in for the game's interop type DistrictPlacementConditionFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum DistrictPlacementConditionFlags
	{
		None = 0,
		DistrictTypeConflict = 1 << 0,
		TooCloseFromHomeland = 1 << 1,
		WonderAreaAlreadyUsed = 1 << 2,
	}
}
