// Stand-in for the game's interop type EmpireWideConstructionPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EmpireWideConstructionPlacementCursorSnapshot : Snapshot<EmpireWideConstructionPlacementCursorSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object Snapshot;

	}
}
