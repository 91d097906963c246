// Stand-in for the game's interop type SocietyCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SocietyCursorSnapshot : Snapshot<SocietyCursorSnapshot.Data>
	{
		public partial class Data : BaseBeliefSnapshotData
		{
			public int BeliefCount;

			public int BeliefFrame;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TerritoryBeliefInfo> BeliefInfoPerTerritory;

			public Cyrotor.FixedPoint[] BeliefRelativeInfluencesOnTerritories;

			public int ComputeTerritoriesCountUnderInfluence(int arg0)
		{
			return default(int);
		}

			public Cyrotor.FixedPoint GetRelativeBeliefInfluence(int arg0, int arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

			public Cyrotor.FixedPoint GetTerritoryBeliefStrengthFor(int arg0, Cyrotor.Mercury.Interop.ReligionInfo arg1)
		{
			return default(Cyrotor.FixedPoint);
		}

			public enum PointOfInterestType
		{
			None = 0,
			ArtificialWonder = 1,
			NaturalWonder = 2,
		}

			public System.Collections.Generic.IList<Cyrotor.Mercury.Interop.SocietyCursorSnapshot.Data.PointOfInterest> PointsOfInterest;

			public System.Collections.Generic.IList<Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength> SelectedTerritoryInfluencerStrengthPerTerritoryIndex;

			public Cyrotor.FixedPoint SelectedTerritoryOwnerCultureStrength;

			public int TerritoryIndex;


			public partial struct PointOfInterest
			{
				public Cyrotor.StaticString DefinitionName;

				public int OwnerIndex;

				public int TileIndex;

				public Cyrotor.Mercury.Interop.SocietyCursorSnapshot.Data.PointOfInterestType Type;
			}
		}

		public void SelectTerritory(int arg0)
		{
		}
	}
}
