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

			public bool TryGetBattleReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, out Cyrotor.Mercury.Interop.BattleReport battleReport)
			{
				for (int index = 0; index < this.BattleReportCount && index < this.reports.Count; index++)
				{
					if (this.reports[index] != null && this.reports[index].BattleGuid == battleGuid)
					{
						battleReport = this.reports[index];
						return true;
					}
				}
				battleReport = null;
				return false;
			}
		}
	}
}
