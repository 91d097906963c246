// Stand-in for the game's interop type RequestTradeRoadCount.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestTradeRoadCount : Request
	{
		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.RequestTradeRoadCount.TradeCountPerEmpirePair> Pairs = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.RequestTradeRoadCount.TradeCountPerEmpirePair>();

		public int TotalActiveTradeRoadsCount;

		public int TradeRoadsCount;

		public int[] TradeRoadsIndexes;

		public struct TradeCountPerEmpirePair
		{
			public int OriginEmpireIndex;

			public int DestinationEmpireIndex;

			public int TradeRoadCount;
		}
	}
}
