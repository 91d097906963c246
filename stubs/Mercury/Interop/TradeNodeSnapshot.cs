// Stand-in for the game's interop type TradeNodeSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeNodeSnapshot : Snapshot<TradeNodeSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.TerritoryTradeNodeInfo[] TradeNodes;

		}

		public static object ActivationFlags;

	}
}
