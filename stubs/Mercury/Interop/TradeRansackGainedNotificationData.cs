// Stand-in for the game's interop type TradeRansackGainedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRansackGainedNotificationData
	{
		public Cyrotor.FixedPoint RansackValue;

		public int RansackedTileIndex;

		public int ResourceTileIndex;
	}
}
