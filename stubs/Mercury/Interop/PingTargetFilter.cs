// Stand-in for the game's interop type PingTargetFilter.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum PingTargetFilter
	{
		None = 0,
		Allies = 1,
		OwningEmpire = 2,
	}
}
