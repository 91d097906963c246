// Stand-in for the game's interop type DistrictPlacementFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum DistrictPlacementFailureFlags
	{
		None = 0,
		MetropolisTooCloseFromCity = 1 << 0,
	}
}
