// Stand-in for the game's interop type OrderCreateForwardedTradeRoad.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateForwardedTradeRoad : Order
	{
		public short SellerEmpireIndex;

		public short SourceDepositIndex;

		public Cyrotor.Mercury.Interop.TradeRoadPathTypes TradeRoadPathType;
	}
}
