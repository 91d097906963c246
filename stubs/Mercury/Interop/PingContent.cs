// Stand-in for the game's interop type PingContent.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum PingContent
	{
		None = 0,
		Error = 1,
		Max_None = 2,
	}
}
