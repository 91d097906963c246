// Stand-in for the game's interop type BaseBeliefSnapshotData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BaseBeliefSnapshotData
	{
		public int BeliefCount;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

		public void ComputeTerritoryInfluencesDetail(int arg0, out object arg1, out object arg2, out bool arg3)
		{
			arg1 = default(object);
			arg2 = default(object);
			arg3 = default(bool);
		}

		public int[] ConvertingInfluenceFlowIndexPerTerritoryIndex;

		public object ConvertingTerritoryiesInfluenceFlows;

		public object GetBeliefInfluence(int arg0, int arg1)
		{
			return default(object);
		}

		public Cyrotor.Mercury.FixedPoint GetRelativeBeliefInfluence(int arg0, int arg1)
		{
			return default(Cyrotor.Mercury.FixedPoint);
		}

		public object GetTerritoryBeliefStrengthFor(int arg0, int arg1)
		{
			return default(object);
		}

		public object GetTotalInfluence(int arg0)
		{
			return default(object);
		}

		public object SelectedTerritoryInfluencerFlows;

		public int TerritoryIndex;

	}
}
