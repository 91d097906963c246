// Stand-in for the game's interop type EndGameSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EndGameSnapshot : Snapshot<EndGameSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.CivilizationInfo[] CivilizationInfoPerEmpireIndex;

			public Cyrotor.StaticString EndGameConditionDefinitionName;

			public Cyrotor.Mercury.Interop.EndGameConditionType EndGameContitionType;

			public Cyrotor.Mercury.Interop.EndGameStatus EndGameStatus;

			public int EndingEraIndex;

			public Cyrotor.FixedPoint[] FinalFamePerEmpireIndex;

			public bool IsInPostEndGame;

			public int PlayerEmpireIndex;

			public int[] RankedEmpireIndexes;

			public int StartingEraIndex;

			public int TurnLimit;
		}
	}
}
