// Stand-in for the game's interop type TradeRoadDestroyedDestinationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadDestroyedDestinationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public int OriginEmpireIndex;

		public int ResourceTileIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
