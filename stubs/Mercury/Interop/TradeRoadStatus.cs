// Stand-in for the game's interop type TradeRoadStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TradeRoadStatus
	{
		Active = 0,
		Destroyed = 1,
		Idle = 2,
	}
}
