// Stand-in for the game's interop type EditorOrderRemoveUnitFromSquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveUnitFromSquadron : EditorOrder
	{
		public int SquadronTileIndex;

		public int UnitIndex;
	}
}
