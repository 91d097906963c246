// Stand-in for the game's interop type SocietyCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SocietyCursorSnapshot : Snapshot<SocietyCursorSnapshot.Data>
	{
		public partial class Data
		{
			public int BeliefCount;

			public int BeliefFrame;

			public System.Collections.Generic.IList<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

			public Cyrotor.Mercury.FixedPoint[] BeliefRelativeInfluencesOnTerritories;

			public int ComputeTerritoriesCountUnderInfluence(int arg0)
		{
			return default(int);
		}

			public Cyrotor.Mercury.FixedPoint GetRelativeBeliefInfluence(int arg0, int arg1)
		{
			return default(Cyrotor.Mercury.FixedPoint);
		}

			public Cyrotor.Mercury.FixedPoint GetTerritoryBeliefStrengthFor(int arg0, int arg1)
		{
			return default(Cyrotor.Mercury.FixedPoint);
		}

			public static object PointOfInterestType;

			public Cyrotor.Mercury.FixedPoint SelectedTerritoryOwnerCultureStrength;

			public int TerritoryIndex;

		}

		public void SelectTerritory(int arg0)
		{
		}

	}
}
