// Stand-in for the game's interop type ProductionQueueBlockedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ProductionQueueBlockedNotificationData
	{
	}
}
