// Stand-in for the game's interop type OrderRemoveConstructionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRemoveConstructionAt : Order
	{
		public int ConstructionIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
