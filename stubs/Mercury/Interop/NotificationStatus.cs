// Stand-in for the game's interop type NotificationStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum NotificationStatus
	{
		Acknowledged = 0,
		Active = 1,
		Available = 2,
		Checked = 3,
		Closed = 4,
		Created = 5,
		Dismissed = 6,
		Displayed = 7,
		Hidden = 8,
		Opened = 9,
		Read = 10,
		Received = 11,
		Treated = 12,
		Unknown = 13,
		Unread = 14,
	}
}
