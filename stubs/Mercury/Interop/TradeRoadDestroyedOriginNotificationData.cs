// Stand-in for the game's interop type TradeRoadDestroyedOriginNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadDestroyedOriginNotificationData
	{
		public int DestinationEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public int ResourceTileIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
