// Stand-in for the game's interop type OrderMoveConstructionInConstructionQueue.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMoveConstructionInConstructionQueue : Order
	{
		public int FromConstructionIndex;

		public object SettlementGUID;

		public int ToConstructionIndex;

	}
}
