// Stand-in for the game's interop type ArtificialWonderAvailabilityFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ArtificialWonderAvailabilityFailureFlags
	{
		HasFlag = 1 << 0,
		Satisfied = 1 << 1,
	}
}
