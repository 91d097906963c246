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

			private readonly List<Cyrotor.Mercury.Interop.AirStrikeReport> reports = new List<Cyrotor.Mercury.Interop.AirStrikeReport>();

			public Cyrotor.Mercury.Interop.AirStrikeReport this[int index]
			{
				get
				{
					return this.reports[index];
				}
				set
				{
					while (this.reports.Count <= index)
					{
						this.reports.Add(default(Cyrotor.Mercury.Interop.AirStrikeReport));
					}
					this.reports[index] = value;
				}
			}

			public bool TryGetAirStrikeReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, out Cyrotor.Mercury.Interop.AirStrikeReport arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.AirStrikeReport);
			return default(bool);
		}
		}
	}
}
