// Stand-in for the game's interop type OrderBuyoutConstructionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBuyoutConstructionAt : Order
	{
		public int ConstructionIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
