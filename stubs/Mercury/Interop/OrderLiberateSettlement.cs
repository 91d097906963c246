// Stand-in for the game's interop type OrderLiberateSettlement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderLiberateSettlement : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
