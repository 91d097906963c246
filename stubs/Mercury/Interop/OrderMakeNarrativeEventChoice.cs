// Stand-in for the game's interop type OrderMakeNarrativeEventChoice.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMakeNarrativeEventChoice : Order
	{
		public short Choice;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID NarrativeEventGUID;
	}
}
