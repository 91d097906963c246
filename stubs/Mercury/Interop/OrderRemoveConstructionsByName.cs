// Stand-in for the game's interop type OrderRemoveConstructionsByName.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRemoveConstructionsByName : Order
	{
		public Cyrotor.StaticString ConstructibleName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
