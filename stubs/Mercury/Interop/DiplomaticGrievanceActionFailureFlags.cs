// Stand-in for the game's interop type DiplomaticGrievanceActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum DiplomaticGrievanceActionFailureFlags
	{
		None = 0,
	}
}
