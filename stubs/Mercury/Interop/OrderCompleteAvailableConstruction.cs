// Stand-in for the game's interop type OrderCompleteAvailableConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCompleteAvailableConstruction : Order
	{
		public OrderCompleteAvailableConstruction()
		{
		}

		public OrderCompleteAvailableConstruction(Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID, Cyrotor.StaticString constructibleName, Cyrotor.Mercury.WorldPosition worldPosition)
		{
			this.SettlementGUID = settlementGUID;
			this.ConstructibleName = constructibleName;
			this.WorldPosition = worldPosition;
		}

		public Cyrotor.StaticString ConstructibleName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
