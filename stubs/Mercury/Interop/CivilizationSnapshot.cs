// Stand-in for the game's interop type CivilizationSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CivilizationSnapshot : Snapshot<CivilizationSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.CivilizationInfo CivilizationInfo;

			public int CurrentEraIndex;

			public int EndingEraIndex;

			public Cyrotor.FixedPoint FameScore;

			public int StartingEraIndex;
		}
	}
}
