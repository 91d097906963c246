// Stand-in for the game's interop type EditorOrderSetArmyMovementRatio.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetArmyMovementRatio : EditorOrder
	{
		public int ArmyTileIndex;

		public int MovementRatio;
	}
}
