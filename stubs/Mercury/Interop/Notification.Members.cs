// Stand-in for the game's Notification: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class Notification
	{
		public Cyrotor.Mercury.Interop.Notification Clone()
		{
			return default(Cyrotor.Mercury.Interop.Notification);
		}

		public void CopyTo(Cyrotor.Mercury.Interop.Notification arg0)
		{
		}

		[Flags]
		public enum Flags
		{
			None = 0,
			Intrusive = 1 << 0,
		}

		public System.Type NotificationDataType;

		public Cyrotor.Mercury.Interop.NotificationFlags NotificationFlags;

		public int NotificationId;

		public Cyrotor.Mercury.Interop.NotificationStatus NotificationStatus;
	}
}
