// Stand-in for the game's interop type EditorOrderRemoveUnitFromArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveUnitFromArmy : EditorOrder
	{
		public int ArmyTileIndex;

		public int UnitIndex;
	}
}
