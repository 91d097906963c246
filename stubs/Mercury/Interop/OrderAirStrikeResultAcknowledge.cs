// Stand-in for the game's interop type OrderAirStrikeResultAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAirStrikeResultAcknowledge : Order
	{
		public OrderAirStrikeResultAcknowledge()
		{
		}

		public OrderAirStrikeResultAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID airStrikeGuid, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
