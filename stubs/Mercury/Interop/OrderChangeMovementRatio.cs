// Stand-in for the game's interop type OrderChangeMovementRatio.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeMovementRatio : Order
	{
		public OrderChangeMovementRatio()
		{
		}

		public OrderChangeMovementRatio(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, float arg1)
		{
		}
	}
}
