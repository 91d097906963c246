// Stand-in for the game's interop type OrderGoToAndCreateBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndCreateBattle : Order
	{
		public OrderGoToAndCreateBattle()
		{
		}

		public OrderGoToAndCreateBattle(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path, Cyrotor.Mercury.Simulation.SimulationEntityGUID targetGUID)
		{
		}
	}
}
