// Stand-in for the game's interop type DemandGainType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DemandGainType
	{
		City = 0,
		Territory = 1,
		TerritoryLost = 2,
		VassalLost = 3,
	}
}
