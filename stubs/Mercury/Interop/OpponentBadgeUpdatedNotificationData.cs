// Stand-in for the game's interop type OpponentBadgeUpdatedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OpponentBadgeUpdatedNotificationData
	{
		public System.Enum Badge;

		public object BadgeLevel;

		public int OtherEmpireIndex;
	}
}
