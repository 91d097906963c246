// Stand-in for the game's interop type ResourceAccessBreakdownEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceAccessBreakdownEvaluation
	{
		public int NumberOfAccessesFromCheats;

		public Cyrotor.FixedPoint NumberOfAccessesFromSettlements;

		public int NumberOfAccessesFromVassals;
	}
}
