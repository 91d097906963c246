// Stand-in for the game's interop type OrderUseAirport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUseAirport : Order
	{
		public OrderUseAirport()
		{
		}

		public OrderUseAirport(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, int tileIndex)
		{
		}
	}
}
