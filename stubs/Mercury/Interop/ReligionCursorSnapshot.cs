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

			public System.Collections.Generic.IList<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

			public Cyrotor.FixedPoint[] BeliefRelativeInfluencesOnTerritories;

			public object BeliefTypeDefinition;

			public object GetTerritoryBeliefStrengthFor(int arg0, object arg1)
		{
			return default(object);
		}

			public object HolySites;

			public Cyrotor.FixedPoint[] SelectedTerritoryFaithPerReligionIndex;

			public int[] SelectedTerritoryHolySitesCountPerReligionIndex;

			public object SelectedTerritoryInfluencerStrengthPerTerritoryIndex;

			public int TerritoryIndex;

		}

		public void SelectTerritory(int arg0)
		{
		}

	}
}
