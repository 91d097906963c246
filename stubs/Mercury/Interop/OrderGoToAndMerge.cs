// Stand-in for the game's interop type OrderGoToAndMerge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndMerge : Order
	{
		public OrderGoToAndMerge()
		{
		}

		public OrderGoToAndMerge(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path, Cyrotor.Mercury.Simulation.SimulationEntityGUID targetGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] array)
		{
		}
	}
}
