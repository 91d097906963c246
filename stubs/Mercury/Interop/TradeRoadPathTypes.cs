// Stand-in for the game's interop type TradeRoadPathTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TradeRoadPathTypes
	{
		None = 0,
		Air = 1,
		Count = 2,
		Invalid = 3,
		Land = 4,
		MaximumValue = 5,
		PathTypeCount = 6,
		PingPong = 7,
		Sea = 8,
	}
}
