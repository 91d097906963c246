// Stand-in for the game's interop type OrderCancelArmyMovement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCancelArmyMovement : Order
	{
		public OrderCancelArmyMovement()
		{
		}

		public OrderCancelArmyMovement(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGuid)
		{
		}
	}
}
