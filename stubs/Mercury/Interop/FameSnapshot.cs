// Stand-in for the game's interop type FameSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class FameSnapshot : Snapshot<FameSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public bool CanAnyCompetitiveDeedBeWonBy(Cyrotor.StaticString arg0, int arg1)
		{
			return default(bool);
		}

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.CompetitiveDeedInfo> CompetitiveDeedInfo;
		}
	}
}
