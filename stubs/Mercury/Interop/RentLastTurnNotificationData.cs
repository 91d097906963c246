// Stand-in for the game's interop type RentLastTurnNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RentLastTurnNotificationData
	{
		public ulong ArmyGUID;
	}
}
