// Stand-in for the game's interop type AvailableTradeRoadFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum AvailableTradeRoadFailureFlags
	{
		None = 0,
	}
}
