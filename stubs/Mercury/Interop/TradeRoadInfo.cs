// Stand-in for the game's interop type TradeRoadInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadInfo
	{
		public int DestinationEmpireIndex;

		public int OriginEmpireIndex;

		public int PathCount;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ResourceExtractor;

		public int ResourceTileIndex;

		public Cyrotor.Mercury.Interop.TradeRoadStatus TradeRoadStatus;

		public Cyrotor.Mercury.Data.Simulation.ResourceType TradedResource;
	}
}
