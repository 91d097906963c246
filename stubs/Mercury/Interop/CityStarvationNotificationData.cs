// Stand-in for the game's interop type CityStarvationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityStarvationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
