// Stand-in for the game's interop type EditorOrderMergeSettlementIntoCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderMergeSettlementIntoCity : EditorOrder
	{
		public int CityTileIndex;

		public int SettlementToMergeTileIndex;
	}
}
