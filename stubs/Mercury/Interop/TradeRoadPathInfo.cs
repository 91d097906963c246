// Stand-in for the game's interop type TradeRoadPathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadPathInfo
	{
		public int Count;

		public Cyrotor.Mercury.Interop.TradeRoadStep[] Steps;
	}
}
