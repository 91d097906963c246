// Stand-in for the game's interop type TradeRoadFreezedDestinationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadFreezedDestinationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.ResourceType Resource;

		public int ResourceTileIndex;
	}
}
