// Stand-in for the game's interop type OrderCreateBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateBattle : Order
	{
		public OrderCreateBattle()
		{
		}

		public OrderCreateBattle(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGuid0, Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGuid1)
		{
		}

		public bool UseAutoResolve;
	}
}
