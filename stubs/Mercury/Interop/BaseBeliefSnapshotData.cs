// Stand-in for the game's interop type BaseBeliefSnapshotData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BaseBeliefSnapshotData : Snapshot.Data
	{
		public int BeliefCount;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

		public void ComputeTerritoryInfluencesDetail(int arg0, out Cyrotor.FixedPoint arg1, out Cyrotor.FixedPoint arg2, out bool arg3)
		{
			arg1 = default(Cyrotor.FixedPoint);
			arg2 = default(Cyrotor.FixedPoint);
			arg3 = default(bool);
		}

		public int[] ConvertingInfluenceFlowIndexPerTerritoryIndex;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow>[] ConvertingTerritoryiesInfluenceFlows;

		public Cyrotor.FixedPoint GetBeliefInfluence(int arg0, int arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

		public Cyrotor.FixedPoint GetRelativeBeliefInfluence(int arg0, int arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

		public Cyrotor.FixedPoint GetTerritoryBeliefStrengthFor(int arg0, int arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

		public Cyrotor.FixedPoint GetTotalInfluence(int arg0)
		{
			return default(Cyrotor.FixedPoint);
		}

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow> SelectedTerritoryInfluencerFlows;

		public int TerritoryIndex;


		public partial struct InfluenceStrength
		{
			public int BeliefIndex;

			public Cyrotor.FixedPoint Value;
		}
	}
}
