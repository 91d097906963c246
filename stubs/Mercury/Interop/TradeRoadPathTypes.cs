// Stand-in for the game's interop type TradeRoadPathTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TradeRoadPathTypes
	{
		None = 0,
		Land = 1,
		Sea = 2,
		Air = 3,
		MaximumValue = 4,
		Count = 4,
		PathTypeCount = 4,
		PingPong = 5,
		Invalid = 6,
	}
}
