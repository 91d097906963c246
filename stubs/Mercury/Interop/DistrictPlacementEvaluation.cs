// Stand-in for the game's interop type DistrictPlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DistrictPlacementEvaluation : BasePlacementEvaluation
	{
		public Cyrotor.Mercury.Interop.DistrictPlacementConditionFlags[] ConditionalFlagsTileIndexes;

		public int ExclusionRadius;

		public Cyrotor.Mercury.Interop.DistrictPlacementFailureFlags FailureAtPosition;

		public bool HasSynergySomewhere;

		public Cyrotor.FixedPoint InstantInfluenceCost;

		public Cyrotor.FixedPoint InstantMoneyCost;

		public Cyrotor.FixedPoint InstantUnitCost;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags SettleFailure;

		public enum SynergyStates
		{
			None = 0,
			MissingFims = 1,
			MissingSymetricalFims = 2,
			SymmetricalSynergy = 3,
			Synergy = 4,
		}

		public int ValidTileCount;

		public Cyrotor.Mercury.Interop.DistrictPlacementEvaluation.ValidTile[] ValidTiles;


		public partial struct ValidTile
		{
			public Cyrotor.FixedPoint BuildTime;

			public int ExploitationTileCount;

			public Cyrotor.Mercury.Interop.DistrictPlacementEvaluation.ExploitationTile[] ExploitationTiles;

			public Cyrotor.Mercury.Interop.FimsInfo FimsOnTile;

			public int FimsTier;

			public Cyrotor.Mercury.Interop.FimsInfo OverallFims;

			public Cyrotor.Mercury.Interop.FimsInfo OverallGains;

			public Cyrotor.Mercury.Interop.FimsInfo OverallLosses;

			public Cyrotor.Mercury.Interop.FimsInfo PreviousFimsOnTile;

			public Cyrotor.StaticString Resource;

			public bool Showable;

			public Cyrotor.Mercury.Interop.DistrictPlacementEvaluation.Synergy[] Synergies;

			public int TileIndex;
		}
	}
}
