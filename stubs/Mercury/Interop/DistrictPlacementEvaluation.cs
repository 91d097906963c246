// Stand-in for the game's interop type DistrictPlacementEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DistrictPlacementEvaluation
	{
		public int CurrentPositionIndex;

		public static object SynergyStates;

		public int ValidTileCount;

		public object ValidTiles;

	}
}
