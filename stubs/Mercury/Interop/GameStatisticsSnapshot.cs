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

			public Cyrotor.Mercury.Interop.GameStatisticsSnapshot.MiscStats[] MiscStatsPerEmpireIndex;

			public int TurnNumber;
		}

		private int activationFlags;

		public void SetActivationFlags(object arg0)
		{
			if (this.activationFlags == 0)
			{
				this.Start();
			}

			this.activationFlags |= Convert.ToInt32(arg0);
		}

		public void UnsetActivationFlags(object arg0)
		{
			this.activationFlags &= ~Convert.ToInt32(arg0);
			if (this.activationFlags == 0)
			{
				this.Stop();
			}
		}


		public partial struct MiscStats
		{
			public Cyrotor.FixedPoint ExtensionNumber;

			public Cyrotor.FixedPoint FameScore;

			public Cyrotor.Mercury.Data.AI.GameDifficultyType GameDifficultyType;

			public Cyrotor.FixedPoint OutpostNumber;

			public Cyrotor.FixedPoint PopulationNumber;

			public int Rank;

			public Cyrotor.FixedPoint TechnologyNumber;

			public Cyrotor.FixedPoint TerritoryAttachedToCity;

			public Cyrotor.FixedPoint UnitsNumber;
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
