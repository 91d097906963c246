// Stand-in for the game's interop type TradeRoadFreezedDestinationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TradeRoadFreezedDestinationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGUID;

		public object OtherEmpireIndex;

		public object Resource;

		public int ResourceTileIndex;

	}
}
