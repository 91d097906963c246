// Stand-in for the game's interop type ArmyPathNodeStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ArmyPathNodeStatus
	{
		Terminated = 0,
	}
}
