// Stand-in for the game's interop type OrderGiveCampToMinorFaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGiveCampToMinorFaction : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
