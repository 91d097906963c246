// Stand-in for the game's interop type SurrenderSubmissionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum SurrenderSubmissionFailureFlags
	{
		None = 0,
	}
}
