// Stand-in for the game's interop type AvailableGiveCampInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableGiveCampInfo
	{
		public int SettlementInfoIndex;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;
	}
}
