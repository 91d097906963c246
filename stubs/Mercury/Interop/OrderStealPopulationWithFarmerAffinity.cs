// Stand-in for the game's interop type OrderStealPopulationWithFarmerAffinity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderStealPopulationWithFarmerAffinity : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
