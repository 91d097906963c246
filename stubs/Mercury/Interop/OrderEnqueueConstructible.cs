// Stand-in for the game's interop type OrderEnqueueConstructible.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderEnqueueConstructible : Order
	{
		public OrderEnqueueConstructible()
		{
		}

		public OrderEnqueueConstructible(Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID, Cyrotor.StaticString constructibleDefinitionName, Cyrotor.Mercury.WorldPosition worldPosition)
		{
			this.SettlementGUID = settlementGUID;
			this.WorldPosition = worldPosition;
		}

		public string ConstructibleName;

		public Cyrotor.Mercury.Interop.EnqueuePosition EnqueuePosition;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
