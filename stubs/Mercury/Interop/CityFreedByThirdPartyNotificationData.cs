// Stand-in for the game's interop type CityFreedByThirdPartyNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityFreedByThirdPartyNotificationData
	{
		public int LiberatingEmpireIndex;

		public int OccupyingEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
