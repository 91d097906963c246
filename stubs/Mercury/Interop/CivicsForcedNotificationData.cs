// Stand-in for the game's interop type CivicsForcedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CivicsForcedNotificationData
	{
	}
}
