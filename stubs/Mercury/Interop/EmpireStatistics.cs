// Stand-in for the game's interop type EmpireStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireStatistics
	{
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
			return default(int);
		}

		public Cyrotor.Mercury.Interop.EmpireRelationPeriod LongestAlliancePeriod;

		public Cyrotor.Mercury.Interop.EmpireRelationPeriod LongestWarPeriod;

		public int NumberOfRecordedEmpireTurns;

		public Cyrotor.Mercury.Interop.EmpireTurnStatistics[] PerTurnData;
	}
}
