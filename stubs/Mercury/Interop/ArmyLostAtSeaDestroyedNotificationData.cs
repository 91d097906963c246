// Stand-in for the game's interop type ArmyLostAtSeaDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyLostAtSeaDestroyedNotificationData
	{
		public int TileIndex;
	}
}
