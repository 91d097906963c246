// Stand-in for the game's interop type AirStrikeReportSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AirStrikeReportSnapshot : Snapshot<AirStrikeReportSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int AirStrikeReportCount;

			public bool TryGetAirStrikeReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, out Cyrotor.Mercury.Interop.AirStrikeReport arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.AirStrikeReport);
			return default(bool);
		}
		}
	}
}
