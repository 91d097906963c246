// Stand-in for the game's interop type ConnexionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ConnexionFailureFlags
	{
		None = 0,
	}
}
