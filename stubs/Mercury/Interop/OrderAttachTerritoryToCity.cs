// Stand-in for the game's interop type OrderAttachTerritoryToCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAttachTerritoryToCity : Order
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CampSettlementGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CitySettlementGUID;
	}
}
