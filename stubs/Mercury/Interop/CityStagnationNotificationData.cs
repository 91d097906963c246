// Stand-in for the game's interop type CityStagnationNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityStagnationNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
