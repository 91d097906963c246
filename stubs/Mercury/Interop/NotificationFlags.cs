// Stand-in for the game's interop type NotificationFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum NotificationFlags
	{
		None = 0,
		DiplayedInMap = 1 << 0,
		HasBeenRead = 1 << 1,
		Hidden = 1 << 2,
		IsPristine = 1 << 3,
		IsSeenByPlayer = 1 << 4,
		NoToast = 1 << 5,
		Intrusive = 1 << 6,
	}
}
