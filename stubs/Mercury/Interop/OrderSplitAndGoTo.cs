// Stand-in for the game's interop type OrderSplitAndGoTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitAndGoTo : Order, IInfoWithSimulationEntityGUID
	{
		public OrderSplitAndGoTo()
		{
		}

		public OrderSplitAndGoTo(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, ref Cyrotor.Mercury.Simulation.AStarResults astarResults, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] array)
		{
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }
	}
}
