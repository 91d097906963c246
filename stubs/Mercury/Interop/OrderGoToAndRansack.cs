// Stand-in for the game's interop type OrderGoToAndRansack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndRansack : Order
	{
		public OrderGoToAndRansack()
		{
		}

		public OrderGoToAndRansack(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path)
		{
		}
	}
}
