// Stand-in for the game's interop type OrderChangeNotificationFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeNotificationFlags : Order
	{
		public Cyrotor.Mercury.Interop.NotificationFlags NewNotificationFlags;

		public int NotificationId;
	}
}
