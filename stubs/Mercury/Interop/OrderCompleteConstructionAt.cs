// Stand-in for the game's interop type OrderCompleteConstructionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCompleteConstructionAt : Order
	{
		public int ConstructionIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
