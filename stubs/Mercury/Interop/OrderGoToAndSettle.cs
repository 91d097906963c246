// Stand-in for the game's interop type OrderGoToAndSettle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndSettle : Order
	{
		public OrderGoToAndSettle()
		{
		}

		public OrderGoToAndSettle(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path, bool arg2)
		{
		}
	}
}
