// Stand-in for the game's interop type TradeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeNotificationData
	{
		public bool IsForwardingTrade;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType Resource;

		public int ResourceTileIndex;

		public Cyrotor.FixedPoint SellingPrice;

		public int SourceForwardedEmpireIndex;
	}
}
