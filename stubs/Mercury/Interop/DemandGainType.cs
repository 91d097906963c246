// Stand-in for the game's interop type DemandGainType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DemandGainType
	{
		None = 0,
		City = 1,
		CivicPolicy = 2,
		DiplomaticAction = 3,
		Province = 4,
		Territory = 5,
		TerritoryLost = 6,
		VassalLost = 7,
		Victory = 8,
	}
}
