// Stand-in for the game's interop type MergeSettlementInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MergeSettlementInfo
	{
		public Cyrotor.FixedPoint Cost;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;
	}
}
