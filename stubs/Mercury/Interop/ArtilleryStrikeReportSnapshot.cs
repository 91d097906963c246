// Stand-in for the game's interop type ArtilleryStrikeReportSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtilleryStrikeReportSnapshot : Snapshot<ArtilleryStrikeReportSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int ArtilleryStrikeReportCount;

			public bool TryGetArtilleryStrikeReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, ref Cyrotor.Mercury.Interop.ArtilleryStrikeReport arg1)
		{
			return default(bool);
		}
		}
	}
}
