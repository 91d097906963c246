// Stand-in for the game's interop type SurrenderTerritoryInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SurrenderTerritoryInfo
	{
		public Cyrotor.Mercury.Interop.SurrenderTerritoryConnectivity Connectivity;

		public Cyrotor.Mercury.Interop.SurrenderTerritoryFailureFlags FailureFlags;

		public bool Included;

		public int TerritoryIndex;

		public Cyrotor.FixedPoint WarCost;
	}
}
