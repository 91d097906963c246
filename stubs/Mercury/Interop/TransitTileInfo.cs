// Stand-in for the game's interop type TransitTileInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TransitTileInfo
	{
		public int RoadData;
	}
}
