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

		public static class Flags
		{
			public const Cyrotor.Mercury.Interop.NotificationFlags None = Cyrotor.Mercury.Interop.NotificationFlags.None;

			public const Cyrotor.Mercury.Interop.NotificationFlags Intrusive = Cyrotor.Mercury.Interop.NotificationFlags.Intrusive;
		}

		public System.Type NotificationDataType;

		public Cyrotor.Mercury.Interop.NotificationFlags NotificationFlags;

		public int NotificationId;

		public Cyrotor.Mercury.Interop.NotificationStatus NotificationStatus;
	}
}
