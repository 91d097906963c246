// Stand-in for the game's interop type CulturalAffinityCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CulturalAffinityCursorSnapshot : Snapshot<CulturalAffinityCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int[] FailureFlagsByTerritory;
		}

		public static CulturalAffinityCursorSnapshot Snapshot;
	}
}
