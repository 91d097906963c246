// Stand-in for the game's interop type OrderTransferUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderTransferUnits : Order
	{
		public OrderTransferUnits()
		{
		}

		public OrderTransferUnits(Cyrotor.Mercury.Simulation.SimulationEntityGUID sourceArmyGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID targetGuid, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] array)
		{
			this.SourceArmyGUID = sourceArmyGUID;
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SourceArmyGUID;
	}
}
