// Stand-in for the game's interop type OrderAirStrikeStartAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAirStrikeStartAcknowledge : Order
	{
		public OrderAirStrikeStartAcknowledge()
		{
		}

		public OrderAirStrikeStartAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID airStrikeGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
