// Stand-in for the game's interop type DiplomaticSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticSnapshot : Snapshot<DiplomaticSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int GetDiplomaticGroupLeaderEmpireIndex(int arg0)
		{
			return default(int);
		}

			public Cyrotor.Mercury.Interop.DiplomaticEmpireSummary LocalEmpireDiplomaticSummary;
		}
	}
}
