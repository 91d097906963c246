// Stand-in for the game's interop type OrderSplitAndFlyTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitAndFlyTo : Order
	{
		public OrderSplitAndFlyTo()
		{
		}

		public OrderSplitAndFlyTo(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.WorldPosition worldPosition, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] array2)
		{
		}
	}
}
