// Stand-in for the game's interop type CulturalAffinityCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CulturalAffinityCursorSnapshot : Snapshot<CulturalAffinityCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.AffinityActionFailureFlags[] FailureFlagsByTerritory;

			public int Cooldown;

			public Cyrotor.FixedPoint MoneyCost;
		}

		public static CulturalAffinityCursorSnapshot Snapshot => Snapshots.CulturalAffinityCursorSnapshot;
	}
}
