// Stand-in for the game's interop type CityThreatOfStarvationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityThreatOfStarvationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
