// Stand-in for the game's interop type RequestTradeRoadCount.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestTradeRoadCount : Request
	{
		public object Pairs;

		public int TotalActiveTradeRoadsCount;

		public int TradeRoadsCount;

		public int[] TradeRoadsIndexes;
	}
}
