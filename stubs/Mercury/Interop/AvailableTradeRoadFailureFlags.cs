// Stand-in for the game's interop type AvailableTradeRoadFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class AvailableTradeRoadFailureFlags
	{
		public const Cyrotor.Mercury.Interop.TradeFailureFlags None = Cyrotor.Mercury.Interop.TradeFailureFlags.None;
	}
}
