// Stand-in for the game's interop type TradeRoadNodeInfoFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum TradeRoadNodeInfoFlags
	{
		IsDiscardableForLocalEmpire = 1 << 0,
		Null = 1 << 1,
	}
}
