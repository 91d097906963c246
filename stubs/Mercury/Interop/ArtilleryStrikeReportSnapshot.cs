// Stand-in for the game's interop type ArtilleryStrikeReportSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtilleryStrikeReportSnapshot : Snapshot<ArtilleryStrikeReportSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int ArtilleryStrikeReportCount;

		}
	}
}
