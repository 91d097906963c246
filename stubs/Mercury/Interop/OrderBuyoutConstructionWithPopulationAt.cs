// Stand-in for the game's interop type OrderBuyoutConstructionWithPopulationAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBuyoutConstructionWithPopulationAt : Order
	{
		public int ConstructionIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
