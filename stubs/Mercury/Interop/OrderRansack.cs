// Stand-in for the game's interop type OrderRansack.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRansack : Order
	{
		public OrderRansack()
		{
		}

		public OrderRansack(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, int arg1, bool arg2)
		{
		}
	}
}
