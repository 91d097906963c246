// Stand-in for the game's interop type OrderMissileStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMissileStrike : Order
	{
		public OrderMissileStrike()
		{
		}

		public OrderMissileStrike(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID bomberGUID, int arg2)
		{
		}
	}
}
