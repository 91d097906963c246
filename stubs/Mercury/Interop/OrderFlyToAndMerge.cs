// Stand-in for the game's interop type OrderFlyToAndMerge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderFlyToAndMerge : Order
	{
		public OrderFlyToAndMerge()
		{
		}

		public OrderFlyToAndMerge(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.WorldPosition worldPosition, Cyrotor.Mercury.Simulation.SimulationEntityGUID currentTargetedEntity, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] subGroup)
		{
		}
	}
}
