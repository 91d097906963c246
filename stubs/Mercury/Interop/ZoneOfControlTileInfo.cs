// Stand-in for the game's interop type ZoneOfControlTileInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ZoneOfControlTileInfo
	{
		public int IsInfluencedByDirection;

		public int OnTileEmpireBits;
	}
}
