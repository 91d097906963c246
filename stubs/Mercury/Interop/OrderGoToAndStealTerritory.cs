// Stand-in for the game's interop type OrderGoToAndStealTerritory.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndStealTerritory : Order
	{
		public OrderGoToAndStealTerritory()
		{
		}

		public OrderGoToAndStealTerritory(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path)
		{
		}
	}
}
