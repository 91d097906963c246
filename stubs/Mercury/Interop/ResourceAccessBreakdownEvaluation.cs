// Stand-in for the game's interop type ResourceAccessBreakdownEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceAccessBreakdownEvaluation
	{
		public Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.TradeSource AccessFromLiege;

		public Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.TradeSource AccessFromTradeWithOtherEmpire;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.SettlementSource> AccessesFromSettlements;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.TradeSource> AccessesFromTrade;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.TradeSource> AccessesFromTradeWithOtherEmpireDetails;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation.TradeSource> AccessesFromVassals;

		public int NumberOfAccessesFromCheats;

		public Cyrotor.FixedPoint NumberOfAccessesFromSettlements;

		public int NumberOfAccessesFromVassals;
	}
}
