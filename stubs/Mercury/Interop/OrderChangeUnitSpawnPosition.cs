// Stand-in for the game's interop type OrderChangeUnitSpawnPosition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeUnitSpawnPosition : Order
	{
		public object SettlementGUID;

		public object UnitSpawnType;

		public object WorldPosition;

	}
}
