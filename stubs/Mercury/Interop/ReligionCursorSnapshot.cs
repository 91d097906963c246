// Stand-in for the game's interop type ReligionCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionCursorSnapshot : Snapshot<ReligionCursorSnapshot.Data>
	{
		public partial class Data : BaseBeliefSnapshotData
		{
			public int BeliefCount;

			public int BeliefFrame;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

			public Cyrotor.FixedPoint[] BeliefRelativeInfluencesOnTerritories;

			public Cyrotor.Mercury.Data.Simulation.BeliefTypeDefinition BeliefTypeDefinition;

			public Cyrotor.FixedPoint GetTerritoryBeliefStrengthFor(int arg0, int arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

			public System.Collections.Generic.List<Cyrotor.Mercury.Interop.ReligionCursorSnapshot.Data.HolySite> HolySites;

			public Cyrotor.FixedPoint[] SelectedTerritoryFaithPerReligionIndex;

			public int[] SelectedTerritoryHolySitesCountPerReligionIndex;

			public System.Collections.Generic.IList<Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength> SelectedTerritoryInfluencerStrengthPerTerritoryIndex;

			public int TerritoryIndex = -1;


			public partial struct HolySite
			{
				public int DistrictIndex;

				public Cyrotor.Mercury.Data.Simulation.HolySiteState State;
			}
		}

		public void SelectTerritory(int arg0)
		{
		}
	}
}
