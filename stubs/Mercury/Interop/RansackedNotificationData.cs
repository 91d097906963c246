// Stand-in for the game's interop type RansackedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackedNotificationData
	{
		public int TileIndex;
	}
}
