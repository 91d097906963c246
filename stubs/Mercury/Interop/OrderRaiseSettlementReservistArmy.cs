// Stand-in for the game's interop type OrderRaiseSettlementReservistArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRaiseSettlementReservistArmy : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
