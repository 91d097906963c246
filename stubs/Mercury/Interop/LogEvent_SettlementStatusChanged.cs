// Stand-in for the game's interop type LogEvent_SettlementStatusChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_SettlementStatusChanged : Timelapse.IEnumarable
	{
		public int EmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetSimulationEntityGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
