// Stand-in for the game's interop type MinorFactionStatuses.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum MinorFactionStatuses
	{
		None = 0,
		AtWar = 1,
		NotAMinorFaction = 2,
		Strike = 3,
	}
}
