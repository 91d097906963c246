// Stand-in for the game's interop type OrderToggleAutoExplore.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderToggleAutoExplore : Order
	{
		public bool AutoExplore;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;
	}
}
