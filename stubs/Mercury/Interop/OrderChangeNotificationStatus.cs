// Stand-in for the game's interop type OrderChangeNotificationStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeNotificationStatus : Order
	{
		public Cyrotor.Mercury.Interop.NotificationStatus NewStatus;

		public int NotificationId;
	}
}
