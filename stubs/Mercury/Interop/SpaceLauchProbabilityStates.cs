// Stand-in for the game's interop type SpaceLauchProbabilityStates.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SpaceLauchProbabilityStates
	{
		Easy = 0,
		Hard = 1,
		Impossible = 2,
	}
}
