// Stand-in for the game's interop type AvailableAirportFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum AvailableAirportFailureFlags
	{
		None = 0,
	}
}
