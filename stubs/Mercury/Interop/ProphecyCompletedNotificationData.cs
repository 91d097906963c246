// Stand-in for the game's interop type ProphecyCompletedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ProphecyCompletedNotificationData
	{
	}
}
