// Stand-in for the game's interop type EditorOrderRemoveSettlementImprovement.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveSettlementImprovement : EditorOrder
	{
		public Cyrotor.StaticString SettlementImprovementFamilyName;

		public int SettlementTileIndex;
	}
}
