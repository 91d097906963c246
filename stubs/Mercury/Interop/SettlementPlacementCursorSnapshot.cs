// Stand-in for the game's interop type SettlementPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SettlementPlacementCursorSnapshot : Snapshot<SettlementPlacementCursorSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object Snapshot;

	}
}
