// Stand-in for the game's interop type OrderCompleteAvailableConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCompleteAvailableConstruction : Order
	{
		public Cyrotor.StaticString ConstructibleName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
