// Stand-in for the game's interop type OrderGoToAndUseSettlerAbility.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndUseSettlerAbility : Order
	{
		public OrderGoToAndUseSettlerAbility()
		{
		}

		public OrderGoToAndUseSettlerAbility(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path, Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID)
		{
		}
	}
}
