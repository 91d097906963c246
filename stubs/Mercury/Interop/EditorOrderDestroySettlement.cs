// Stand-in for the game's interop type EditorOrderDestroySettlement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderDestroySettlement : EditorOrder
	{
		public int SettlementTileIndex;
	}
}
