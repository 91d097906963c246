// Stand-in for the game's interop type TradeSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeSnapshot : Snapshot<TradeSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.TradeRoadStep[] TradeRoadSteps;

			public object TradeRoads;

		}
	}
}
