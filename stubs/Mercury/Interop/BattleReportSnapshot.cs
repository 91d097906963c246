// Stand-in for the game's interop type BattleReportSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleReportSnapshot : Snapshot<BattleReportSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.BattleOrderInfo BattleOrderInfo;

			public int BattleReportCount;

			private readonly List<Cyrotor.Mercury.Interop.BattleReport> reports = new List<Cyrotor.Mercury.Interop.BattleReport>();

			public Cyrotor.Mercury.Interop.BattleReport this[int index]
			{
				get
				{
					return this.reports[index];
				}
				set
				{
					while (this.reports.Count <= index)
					{
						this.reports.Add(default(Cyrotor.Mercury.Interop.BattleReport));
					}
					this.reports[index] = value;
				}
			}

			public bool TryGetBattleReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, out Cyrotor.Mercury.Interop.BattleReport arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.BattleReport);
			return default(bool);
		}
		}
	}
}
