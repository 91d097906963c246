// Stand-in for the game's interop type OrderParticipateToEmpireWideConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderParticipateToEmpireWideConstruction : Order
	{
		public Cyrotor.StaticString ConstructibleName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
