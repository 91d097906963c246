// Stand-in for the game's interop type PathArmyActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum PathArmyActionFailureFlags
	{
		None = 0,
	}
}
