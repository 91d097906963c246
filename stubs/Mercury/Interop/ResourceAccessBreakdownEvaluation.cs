// Stand-in for the game's interop type ResourceAccessBreakdownEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceAccessBreakdownEvaluation
	{
		public object AccessFromLiege;

		public object AccessFromTradeWithOtherEmpire;

		public object AccessesFromSettlements;

		public object AccessesFromTrade;

		public object AccessesFromTradeWithOtherEmpireDetails;

		public object AccessesFromVassals;

		public int NumberOfAccessesFromCheats;

		public Cyrotor.FixedPoint NumberOfAccessesFromSettlements;

		public int NumberOfAccessesFromVassals;
	}
}
