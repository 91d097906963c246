// Stand-in for the game's interop type OrderChangeGodPublicOrder.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeGodPublicOrder : Order
	{
		public bool GiveGodPublicOrder;

		public int PublicOrderDiff;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
