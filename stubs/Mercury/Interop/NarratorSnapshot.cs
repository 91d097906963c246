// Stand-in for the game's interop type NarratorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NarratorSnapshot : Snapshot<NarratorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Data.Simulation.NarratorMapEntry[] NarratorEntries;
		}
	}
}
