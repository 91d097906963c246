// Stand-in for the game's interop type GameStatisticsSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class GameStatisticsSnapshot : Snapshot<GameStatisticsSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.EmpireStatistics[] EmpireStatistics;

			public object TurnNumber;

		}

		public static object ActivationFlags;

	}
}
