// Stand-in for the game's interop type OrderChangeUnitsXP.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeUnitsXP : Order
	{
		public OrderChangeUnitsXP()
		{
		}

		public OrderChangeUnitsXP(Cyrotor.Mercury.Simulation.SimulationEntityGUID militaryForceGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] arg1, int[] arg2)
		{
		}
	}
}
