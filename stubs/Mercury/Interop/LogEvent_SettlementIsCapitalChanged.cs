// Stand-in for the game's interop type LogEvent_SettlementIsCapitalChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_SettlementIsCapitalChanged : Timelapse.IEnumarable
	{
		public bool IsCapital;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetSimulationEntityGUID;
	}
}
