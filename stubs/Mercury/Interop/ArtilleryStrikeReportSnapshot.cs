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

			private readonly List<Cyrotor.Mercury.Interop.ArtilleryStrikeReport> reports = new List<Cyrotor.Mercury.Interop.ArtilleryStrikeReport>();

			public Cyrotor.Mercury.Interop.ArtilleryStrikeReport this[int index]
			{
				get
				{
					return this.reports[index];
				}
				set
				{
					while (this.reports.Count <= index)
					{
						this.reports.Add(default(Cyrotor.Mercury.Interop.ArtilleryStrikeReport));
					}
					this.reports[index] = value;
				}
			}

			public bool TryGetArtilleryStrikeReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, ref Cyrotor.Mercury.Interop.ArtilleryStrikeReport arg1)
		{
			return default(bool);
		}
		}
	}
}
