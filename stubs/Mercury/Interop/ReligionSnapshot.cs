// Stand-in for the game's interop type ReligionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionSnapshot : Snapshot<ReligionSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ReligionInfo GetLocalReligionInfo()
		{
			return default(Cyrotor.Mercury.Interop.ReligionInfo);
		}

			public Cyrotor.Mercury.Interop.ReligionSnapshot.LocalReligionInfo Local;

			public int ReformationDuration;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ReligionInfo> ReligionInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TenetInfo> TenetInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TenetTierInfo> TenetTierInfo;
		}
	}
}
