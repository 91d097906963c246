// Stand-in for the game's interop type ReligionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionSnapshot : Snapshot<ReligionSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			private static Cyrotor.Mercury.Interop.ReligionInfo noReligionInfo;

			public ref Cyrotor.Mercury.Interop.ReligionInfo GetLocalReligionInfo()
			{
				int index = this.Local.ReligionIndex;
				if (this.ReligionInfo == null || this.ReligionInfo.Data == null || index < 0 || index >= this.ReligionInfo.Data.Length)
				{
					Data.noReligionInfo = default(Cyrotor.Mercury.Interop.ReligionInfo);
					return ref Data.noReligionInfo;
				}

				return ref this.ReligionInfo.Data[index];
			}

			public Cyrotor.Mercury.Interop.ReligionSnapshot.LocalReligionInfo Local;

			public int ReformationDuration;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ReligionInfo> ReligionInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TenetInfo> TenetInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TenetTierInfo> TenetTierInfo;
		}
	}
}
