// Stand-in for the game's interop type OrderGoToAndCutForest.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndCutForest : Order
	{
		public OrderGoToAndCutForest()
		{
		}

		public OrderGoToAndCutForest(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path)
		{
		}
	}
}
