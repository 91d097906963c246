// Stand-in for the game's interop type PingInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PingInfo
	{
		public int AcknowlegdeEmpireBits;

		public bool IsPingVisibleBy(ref Cyrotor.Mercury.Interop.DiplomaticEmpireSummary arg0)
		{
			return default(bool);
		}

		public Cyrotor.Mercury.Interop.PingContent PingContent;

		public int PoolAllocationIndex;

		public int SourceEmpireIndex;

		public int TargetEmpireBits;

		public int TileIndex;
	}
}
