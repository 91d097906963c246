// Stand-in for the game's interop type OrderSplitAndGoTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitAndGoTo : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

	}
}
