// Stand-in for the game's interop type ReligionScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionScreenSnapshot : Snapshot<ReligionScreenSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int[] LocalEmpireFollowerCountPerReligion;
		}
	}
}
