// Stand-in for the game's interop type OrderRentArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRentArmy : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;
	}
}
