// Stand-in for the game's interop type RansackSuccessfulOnYouNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackSuccessfulOnYouNotificationData
	{
		public int TileIndex;
	}
}
