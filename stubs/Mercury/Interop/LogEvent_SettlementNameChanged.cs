// Stand-in for the game's interop type LogEvent_SettlementNameChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_SettlementNameChanged : Timelapse.IEnumarable
	{
		public int Name;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetSimulationEntityGUID;
	}
}
