// Stand-in for the game's interop type OrderBuyNeighbourTerritoryWithMoney.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBuyNeighbourTerritoryWithMoney : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ReceivingSettlementGUID;

		public int TerritoryIndex;
	}
}
