// Stand-in for the game's interop type OrderChangeCapital.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeCapital : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID NewCapitalGUID;
	}
}
