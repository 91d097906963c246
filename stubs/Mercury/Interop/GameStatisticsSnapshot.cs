// Stand-in for the game's interop type GameStatisticsSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class GameStatisticsSnapshot : Snapshot<GameStatisticsSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.EmpireStatistics[] EmpireStatistics;

			public object TurnNumber;

		}

		public void SetActivationFlags(object arg0)
		{
		}

		public void UnsetActivationFlags(object arg0)
		{
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			ScenarioRankInfos = 1 << 0,
			Scoreboard = 1 << 1,
		}
	}
}
