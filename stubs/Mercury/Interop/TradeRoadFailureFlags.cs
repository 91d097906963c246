// Stand-in for the game's interop type TradeRoadFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum TradeRoadFailureFlags
	{
		SameResourceTypeAlreadyForward = 1 << 0,
		TargetResourceAlreadyAvailable = 1 << 1,
	}
}
