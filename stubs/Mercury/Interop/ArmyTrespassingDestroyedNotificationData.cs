// Stand-in for the game's interop type ArmyTrespassingDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyTrespassingDestroyedNotificationData
	{
		public int TileIndex;
	}
}
