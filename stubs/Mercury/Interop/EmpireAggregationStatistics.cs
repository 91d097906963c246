// Stand-in for the game's interop type EmpireAggregationStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireAggregationStatistics
	{
		public int NumberOfCollectedCuriosities;

		public Cyrotor.FixedPoint NumberOfMyUnitsKilledByOther;

		public Cyrotor.FixedPoint NumberOfOtherUnitsKilledByMe;
	}
}
