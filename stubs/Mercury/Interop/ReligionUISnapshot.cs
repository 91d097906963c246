// Stand-in for the game's interop type ReligionUISnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionUISnapshot : Snapshot<ReligionUISnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int LocalEmpireFollowersCountTotal;

			public Cyrotor.Mercury.Simulation.FailureFlags RenameReligionFailureFlags;

		}

		public static object ReligionAffinityData;

		public void Start(object arg0)
		{
		}

		public void Stop(object arg0)
		{
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			Data = 1 << 0,
			ScreenReligion = 1 << 1,
		}
	}
}
