// Stand-in for the game's interop type EditorOrderAddUnitToArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderAddUnitToArmy : EditorOrder
	{
		public int ArmyTileIndex;

		public Cyrotor.StaticString UnitDefinitionName;
	}
}
