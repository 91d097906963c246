// Stand-in for the game's interop type OrderSplitArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitArmy : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmySimulationEntityGUID;
	}
}
