// Stand-in for the game's interop type OrderBuyoutAvailableConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBuyoutAvailableConstruction : Order
	{
		public Cyrotor.StaticString ConstructibleName;

		public object CurrencyType;

		public static object CurrencyTypes;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
