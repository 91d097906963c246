// Stand-in for the game's interop type OrderGoTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoTo : Order, IInfoWithSimulationEntityGUID
	{
		public OrderGoTo()
		{
		}

		public OrderGoTo(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults astarResults)
		{
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
