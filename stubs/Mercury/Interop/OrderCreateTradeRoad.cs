// Stand-in for the game's interop type OrderCreateTradeRoad.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateTradeRoad : Order
	{
		public short DepositIndex;

		public Cyrotor.Mercury.Interop.TradeRoadPathTypes TradeRoadPathType;
	}
}
