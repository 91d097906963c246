// Stand-in for the game's interop type OrderSettlementBanishPopulation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSettlementBanishPopulation : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
