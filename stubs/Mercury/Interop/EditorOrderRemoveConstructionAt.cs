// Stand-in for the game's interop type EditorOrderRemoveConstructionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveConstructionAt : EditorOrder
	{
		public int ConstructionIndex;

		public int SettlementTileIndex;
	}
}
