// Stand-in for the game's interop type CivicsScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CivicsScreenSnapshot : Snapshot<CivicsScreenSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.CivicInfo[] CivicInfo;

			public int IndexOfCivicInfo(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

			public int[] NumberOfVotableCivicsPerMajorEmpire;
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
			PreviousCivicsInfo = 1 << 0,
			Transient = 1 << 1,
			Values = 1 << 2,
		}
	}
}
