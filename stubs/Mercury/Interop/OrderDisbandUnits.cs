// Stand-in for the game's interop type OrderDisbandUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDisbandUnits : Order
	{
		public OrderDisbandUnits()
		{
		}

		public OrderDisbandUnits(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] unitGUIDs)
		{
		}
	}
}
