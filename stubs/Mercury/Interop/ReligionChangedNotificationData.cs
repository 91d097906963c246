// Stand-in for the game's interop type ReligionChangedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ReligionChangedNotificationData
	{
		public int LeaderIndex;

		public object[] ReligionName;
	}
}
