// Stand-in for the game's interop type CivicActionFailureFlag.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum CivicActionFailureFlag
	{
		None = 0,
		NotEnoughInfluence = 1 << 0,
	}
}
