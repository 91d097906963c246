// Stand-in for the game's interop type TradeRoadFreezedOriginNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeRoadFreezedOriginNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public object OtherEmpireIndex;

		public object Resource;

		public int ResourceTileIndex;

	}
}
