// Stand-in for the game's interop type PlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PlacementEvaluation : BasePlacementEvaluation
	{
		public int[] BestCampPlacementTileIndexes;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags SettleFailure;

		public Cyrotor.Mercury.Interop.ArmyActionType SettleType;

		public int ValidTileCount;

		public Cyrotor.Mercury.Interop.DistrictPlacementEvaluation.ValidTile[] ValidTiles;
	}
}
