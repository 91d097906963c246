// Stand-in for the game's interop type TradeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeNotificationData
	{
		public bool IsForwardingTrade;

		public object OtherEmpireIndex;

		public object Resource;

		public object ResourceTileIndex;

		public object SellingPrice;

		public object SourceForwardedEmpireIndex;

	}
}
