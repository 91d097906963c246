// Stand-in for the game's interop type TradeRoadDestroyedDestinationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeRoadDestroyedDestinationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public object OriginEmpireIndex;

		public int ResourceTileIndex;

		public object ResourceType;

	}
}
