// Stand-in for the game's interop type ReligionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ReligionInfo : IInfoWithSimulationEntityGUID
	{
		public ReligionInfo()
		{
			this = (ReligionInfo)Snapshot.Blank(this);
		}

		public int AvailableTenetsCount;

		public bool CanChooseNewTenet;

		public int CurrentTenetIndex;

		public int CurrentTierIndex;

		public object Data;

		public static Cyrotor.Mercury.Interop.ReligionInfo Default;

		public int FollowerCount;

		public int Frame;

		public Cyrotor.FixedPoint HolySiteCount;

		public int[] HolySiteCountPerMajorEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] HolySiteGUIDs;

		public int LeaderEmpireIndex;

		public int Name;

		public int NumberOfEmpires;

		public float NumberOfTenets;

		public Cyrotor.StaticString ReligionAffinityReference;

		public Cyrotor.Mercury.Simulation.ReligionStatuses ReligionStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.FixedPoint SumOfFaith;
	}
}
