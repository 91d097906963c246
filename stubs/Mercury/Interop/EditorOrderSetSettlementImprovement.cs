// Stand-in for the game's interop type EditorOrderSetSettlementImprovement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetSettlementImprovement : EditorOrder
	{
		public Cyrotor.StaticString SettlementImprovementName;

		public int SettlementTileIndex;
	}
}
