// Stand-in for the game's interop type TradeSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeSnapshot : Snapshot<TradeSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public void FindTradeRoadInfo(Cyrotor.Mercury.Interop.AvailableTradeRoadInfo arg0)
		{
		}

			public Cyrotor.Mercury.Interop.TradeRoadStep[] TradeRoadSteps;

			public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.TradeRoadInfo> TradeRoads;
		}
	}
}
