// Stand-in for the game's interop type PingFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum PingFailureFlags
	{
		None = 0,
		TargetHasNoValidContentForRecipients = 1 << 0,
		TargetIsNotKnown = 1 << 1,
		TargetIsSelf = 1 << 2,
	}
}
