// Stand-in for the game's interop type OrderTransferUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderTransferUnits : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SourceArmyGUID;
	}
}
