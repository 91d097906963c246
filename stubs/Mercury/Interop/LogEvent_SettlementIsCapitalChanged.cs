// Stand-in for the game's interop type LogEvent_SettlementIsCapitalChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class LogEvent_SettlementIsCapitalChanged
	{
		public bool IsCapital;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetSimulationEntityGUID;

	}
}
