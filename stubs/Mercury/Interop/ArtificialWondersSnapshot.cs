// Stand-in for the game's interop type ArtificialWondersSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtificialWondersSnapshot : Snapshot<ArtificialWondersSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArtificialWonderInfo[] ArtificialWonderInfo;

			public Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags ClaimAnyWonderFailures;
		}
	}
}
