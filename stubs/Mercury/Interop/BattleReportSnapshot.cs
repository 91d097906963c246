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

			public bool TryGetBattleReport(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, out Cyrotor.Mercury.Interop.BattleReport arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.BattleReport);
			return default(bool);
		}
		}
	}
}
