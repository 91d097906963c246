// Stand-in for the game's interop type OrderNuclearStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderNuclearStrike : Order
	{
		public OrderNuclearStrike()
		{
		}

		public OrderNuclearStrike(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID bomberGUID, int arg2)
		{
		}
	}
}
