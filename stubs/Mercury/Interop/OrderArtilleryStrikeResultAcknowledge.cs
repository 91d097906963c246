// Stand-in for the game's interop type OrderArtilleryStrikeResultAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArtilleryStrikeResultAcknowledge : Order
	{
		public OrderArtilleryStrikeResultAcknowledge()
		{
		}

		public OrderArtilleryStrikeResultAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID artilleryStrikeGUID, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
