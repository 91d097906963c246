// Stand-in for the game's interop type SurrenderTerritoryConnectivity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SurrenderTerritoryConnectivity
	{
		None = 0,
	}
}
