// Stand-in for the game's interop type OrderMoveConstructionInConstructionQueue.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMoveConstructionInConstructionQueue : Order
	{
		public int FromConstructionIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public int ToConstructionIndex;
	}
}
