// Stand-in for the game's interop type AvailableTradeRoadPathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableTradeRoadPathInfo
	{
		public Cyrotor.Mercury.Interop.TradeFailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.TradeRoadPathInfo Path;

		public Cyrotor.FixedPoint PathCost;

		public Cyrotor.FixedPoint TotalCost;

		public Cyrotor.Mercury.Interop.TradeRoadStep this[int index]
		{
			get
			{
				return this.Path.Steps[index];
			}
		}
	}
}
