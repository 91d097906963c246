// Stand-in for the game's interop type ArmyRetreatDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyRetreatDestroyedNotificationData
	{
		public int TileIndex;
	}
}
