// Stand-in for the game's interop type OrderMoveWorkplacePopulation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMoveWorkplacePopulation : Order
	{
		public object DestinationWorkplaceType;

		public object OriginWorkplaceType;

		public uint PopulationDiff;

		public object SettlementGUID;

	}
}
