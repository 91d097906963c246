// Stand-in for the game's interop type OrderCutForest.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCutForest : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;

		public bool StopAction;
	}
}
