// Stand-in for the game's interop type DistrictPlacementCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DistrictPlacementCursorSnapshot : Snapshot<DistrictPlacementCursorSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object Snapshot;

	}
}
