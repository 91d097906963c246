// Stand-in for the game's interop type OrderArtilleryStrikeStartAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArtilleryStrikeStartAcknowledge : Order
	{
		public OrderArtilleryStrikeStartAcknowledge()
		{
		}

		public OrderArtilleryStrikeStartAcknowledge(Cyrotor.Mercury.Simulation.SimulationEntityGUID artilleryStrikeGUID, int empireIndex)
		{
			this.EmpireIndex = empireIndex;
		}

		public int EmpireIndex;
	}
}
