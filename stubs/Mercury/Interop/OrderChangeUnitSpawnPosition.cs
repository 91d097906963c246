// Stand-in for the game's interop type OrderChangeUnitSpawnPosition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeUnitSpawnPosition : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public System.Enum UnitSpawnType;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
