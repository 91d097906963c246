// Stand-in for the game's interop type OrderSplitAndGoTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitAndGoTo : Order, IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
