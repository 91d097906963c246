// Stand-in for the game's interop type OrderGoToAndJoinBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndJoinBattle : Order
	{
		public OrderGoToAndJoinBattle()
		{
		}

		public OrderGoToAndJoinBattle(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults path, Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid)
		{
		}
	}
}
