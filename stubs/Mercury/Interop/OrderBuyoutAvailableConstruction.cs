// Stand-in for the game's interop type OrderBuyoutAvailableConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBuyoutAvailableConstruction : Order
	{
		public OrderBuyoutAvailableConstruction()
		{
		}

		public OrderBuyoutAvailableConstruction(Cyrotor.Mercury.Simulation.SimulationEntityGUID settlementGUID, Cyrotor.StaticString constructibleName, Cyrotor.Mercury.WorldPosition worldPosition, Cyrotor.Mercury.Interop.OrderBuyoutAvailableConstruction.CurrencyTypes currencyType)
		{
			this.SettlementGUID = settlementGUID;
			this.ConstructibleName = constructibleName;
			this.WorldPosition = worldPosition;
			this.CurrencyType = currencyType;
		}

		public Cyrotor.StaticString ConstructibleName;

		public Cyrotor.Mercury.Interop.OrderBuyoutAvailableConstruction.CurrencyTypes CurrencyType;

		public enum CurrencyTypes
		{
			None = 0,
			Influence = 1,
			Luxury = 2,
			Money = 3,
			RuralCulture = 4,
			RuralDiplomacy = 5,
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
