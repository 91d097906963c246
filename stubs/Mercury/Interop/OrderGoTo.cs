// Stand-in for the game's interop type OrderGoTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoTo : Order, IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
