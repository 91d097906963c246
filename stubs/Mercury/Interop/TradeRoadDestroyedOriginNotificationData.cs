// Stand-in for the game's interop type TradeRoadDestroyedOriginNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeRoadDestroyedOriginNotificationData
	{
		public object DestinationEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public int ResourceTileIndex;

		public object ResourceType;

	}
}
