// Stand-in for the game's interop type DistrictStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DistrictStatus
	{
		Destroyed = 0,
		Exploited = 1,
		Inactive = 2,
		Ruin = 3,
	}
}
