// Stand-in for the game's Notification: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class Notification<T>
	{
		public Cyrotor.Mercury.Interop.NotificationFlags NotificationFlags;

		public int NotificationId;
	}
}
