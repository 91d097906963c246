// Stand-in for the game's interop type EmpireStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireStatistics
	{
		public EmpireStatistics()
		{
			this = (EmpireStatistics)Snapshot.Blank(this);
		}

		public Cyrotor.Mercury.Interop.EmpireAggregationStatistics AggregationData;

		public string BestCityName;

		public Cyrotor.FixedPoint ComputeNumberOfWonBattles()
		{
			return default(Cyrotor.FixedPoint);
		}

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.EmpireRelationPeriod> CurrentWarPeriods;

		public int[] EraStarEarnedByGameplayOrientation;

		public int[] FirstTurnPerEra;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.EmpireIdeologyStatistics> IdeologyStatistics;

		public int IndexOfLongestCurrentWarPeriods(int arg0)
		{
			int index = -1;
			int longest = -1;
			for (int i = 0; i < (this.CurrentWarPeriods?.Length ?? 0); i++)
			{
				int duration = this.CurrentWarPeriods.Data[i].PreviewDuration(arg0);
				if (duration > longest)
				{
					index = i;
					longest = duration;
				}
			}

			return index;
		}

		public Cyrotor.Mercury.Interop.EmpireRelationPeriod LongestAlliancePeriod;

		public Cyrotor.Mercury.Interop.EmpireRelationPeriod LongestWarPeriod;

		public int NumberOfRecordedEmpireTurns;

		public Cyrotor.Mercury.Interop.EmpireTurnStatistics[] PerTurnData;
	}
}
