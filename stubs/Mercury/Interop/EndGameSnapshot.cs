// Stand-in for the game's interop type EndGameSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EndGameSnapshot : Snapshot<EndGameSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.CivilizationInfo[] CivilizationInfoPerEmpireIndex;

			public int EndingEraIndex;

			public Cyrotor.Mercury.FixedPoint[] FinalFamePerEmpireIndex;

			public int PlayerEmpireIndex;

			public int[] RankedEmpireIndexes;

			public int StartingEraIndex;

		}
	}
}
