// Stand-in for the game's interop type NotificationStatus: the names that the code compares with a notification group's unread status (active, displayed, opened) are the available one.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum NotificationStatus
	{
		Acknowledged = 0,
		Active = Available,
		Available = 2,
		Checked = 3,
		Closed = 4,
		Created = 5,
		Dismissed = 6,
		Displayed = Available,
		Hidden = 8,
		Opened = Available,
		Read = 10,
		Received = 11,
		Treated = 12,
		Unknown = 13,
		Unread = 14,
	}
}
