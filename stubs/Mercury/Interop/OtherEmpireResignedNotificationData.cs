// Stand-in for the game's interop type OtherEmpireResignedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OtherEmpireResignedNotificationData
	{
		public bool PlayerName;
	}
}
