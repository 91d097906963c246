// Stand-in for the game's interop type RansackSuccessfulByYouNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackSuccessfulByYouNotificationData
	{
		public int TileIndex;
	}
}
