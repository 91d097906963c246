// Stand-in for the game's interop type VersionFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum VersionFlags
	{
		Release = 1 << 0,
	}
}
