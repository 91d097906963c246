// Stand-in for the game's interop type EditorOrderDestroyArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderDestroyArmy : EditorOrder
	{
		public int ArmyTileIndex;
	}
}
