// Stand-in for the game's interop type TradeRoadStepType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TradeRoadStepType
	{
		TransitionBegin = 0,
		TransitionEnd = 1,
	}
}
