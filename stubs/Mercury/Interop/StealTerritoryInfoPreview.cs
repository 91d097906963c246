// Stand-in for the game's interop type StealTerritoryInfoPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct StealTerritoryInfoPreview
	{
		public Cyrotor.FixedPoint Cost;

		public int Duration;

		public Cyrotor.Mercury.Interop.AffinityActionFailureFlags FailureFlags;

		public int TileIndex;
	}
}
