// Stand-in for the game's interop type OrderFlyTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderFlyTo : Order
	{
		public OrderFlyTo()
		{
		}

		public OrderFlyTo(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.WorldPosition worldPosition)
		{
		}
	}
}
