// Stand-in for the game's interop type CampPlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CampPlacementEvaluation : PlacementEvaluation
	{
		public static int NumberOfBestCampPlacementToDisplay;

		public Cyrotor.FixedPoint InstantMoneyCost;

		public Cyrotor.FixedPoint InstantInfluenceCost;

		public Cyrotor.FixedPoint InstantUnitCost;
	}
}
