// Stand-in for the game's interop type NewSettlementCreatedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NewSettlementCreatedNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID InitiatorGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
