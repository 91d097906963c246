// Stand-in for the game's interop type ReligionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ReligionInfo
	{
		public bool CanChooseNewTenet;

		public object CurrentTenetIndex;

		public float CurrentTierIndex;

		public static Cyrotor.Mercury.Interop.ReligionInfo Default;

		public int FollowerCount;

		public Cyrotor.Mercury.FixedPoint HolySiteCount;

		public int[] HolySiteCountPerMajorEmpireIndex;

		public int LeaderEmpireIndex;

		public object Name;

		public int NumberOfEmpires;

		public float NumberOfTenets;

		public object ReligionAffinityReference;

		public object ReligionStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public Cyrotor.Mercury.FixedPoint SumOfFaith;

	}
}
