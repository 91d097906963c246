// Stand-in for the game's interop type OrderDisbandArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDisbandArmy : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGuid;
	}
}
