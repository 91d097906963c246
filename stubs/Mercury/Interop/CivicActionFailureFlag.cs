// Stand-in for the game's interop type CivicActionFailureFlag.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum CivicActionFailureFlag
	{
		None = 0,
		DistrictLimitExceeded = 1 << 0,
		InsufficientInfluence = 1 << 1,
		NotEnoughInfluence = 1 << 2,
	}
}
