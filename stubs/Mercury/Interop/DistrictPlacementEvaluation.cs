// Stand-in for the game's interop type DistrictPlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DistrictPlacementEvaluation
	{
		public object ConditionalFlagsTileIndexes;

		public object CurrentPositionIndex;

		public int ExclusionRadius;

		public Cyrotor.Mercury.Interop.DistrictPlacementFailureFlags FailureAtPosition;

		public bool HasSynergySomewhere;

		public Cyrotor.Mercury.FixedPoint InstantInfluenceCost;

		public Cyrotor.Mercury.FixedPoint InstantMoneyCost;

		public Cyrotor.Mercury.FixedPoint InstantUnitCost;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags SettleFailure;

		public static object SynergyStates;

		public int ValidTileCount;

		public object ValidTiles;

	}
}
