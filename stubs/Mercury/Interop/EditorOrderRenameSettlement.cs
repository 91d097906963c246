// Stand-in for the game's interop type EditorOrderRenameSettlement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRenameSettlement : EditorOrder
	{
		public string SettlementName;

		public int SettlementTileIndex;
	}
}
