// Stand-in for the game's interop type ReligionUISnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionUISnapshot : Snapshot<ReligionUISnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ReligionUISnapshot.ReligionAffinityData[] AllReligionAffinityData;

			public Cyrotor.Mercury.Interop.ReligionFailureFlags[] CanChangeReligionFailureFlagsByReligionIndex;

			public Cyrotor.Mercury.Interop.ReligionFailureFlags[] CanChooseTenetFailureFlagsByTenetIndex;

			public int[] LocalEmpireFollowersCountPerReligion;

			public int LocalEmpireFollowersCountTotal;

			public Cyrotor.Mercury.Simulation.FailureFlags RenameReligionFailureFlags;
		}

		public struct ReligionAffinityData
		{
			public static readonly ReligionAffinityData Empty = default(ReligionAffinityData);

			public Cyrotor.StaticString Name;

			public string Title;

			public string LowerTitle;

			public Cyrotor.Mercury.Interop.ReligionFailureFlags CanBePickedFailures;
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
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
