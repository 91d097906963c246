// Stand-in for the game's interop type SurrenderTerritoryFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum SurrenderTerritoryFailureFlags
	{
		None = 0,
		AlreadyLost = 1 << 0,
		IsCapital = 1 << 1,
		MovedOut = 1 << 2,
		TreatyCoreTerritory = 1 << 3,
		TreatyDisconnectedFromLiege = 1 << 4,
		TreatyLocked = 1 << 5,
		TreatyOwnedTerritory = 1 << 6,
	}
}
