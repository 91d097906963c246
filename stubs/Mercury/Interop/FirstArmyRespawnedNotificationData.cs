// Stand-in for the game's interop type FirstArmyRespawnedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FirstArmyRespawnedNotificationData
	{
		public ulong ArmyGuid;

		public int TileIndex;
	}
}
