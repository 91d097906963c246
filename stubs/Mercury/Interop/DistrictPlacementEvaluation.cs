// Stand-in for the game's interop type DistrictPlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DistrictPlacementEvaluation : BasePlacementEvaluation
	{
		public object ConditionalFlagsTileIndexes;

		public int CurrentPositionIndex;

		public int ExclusionRadius;

		public Cyrotor.Mercury.Interop.DistrictPlacementFailureFlags FailureAtPosition;

		public bool HasSynergySomewhere;

		public Cyrotor.FixedPoint InstantInfluenceCost;

		public Cyrotor.FixedPoint InstantMoneyCost;

		public Cyrotor.FixedPoint InstantUnitCost;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags SettleFailure;

		public static object SynergyStates;

		public int ValidTileCount;

		public object ValidTiles;

	}
}
