// Stand-in for the game's interop type EraSummaryInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EraSummaryInfo
	{
		public EraSummaryInfo()
		{
			this = (EraSummaryInfo)Snapshot.Blank(this);
		}

		public int CountEraStars()
		{
			return default(int);
		}

		public Cyrotor.Mercury.Interop.EraStarCatchupInfo EraStarCatchupInfo;

		public Cyrotor.Mercury.Interop.EraStarInfo[] EraStarInfos;

		public int EraStarRequirement;

		public Cyrotor.Mercury.Interop.EraSummaryInfo.StartType EraStartType;

		public Cyrotor.StaticString FactionDefinitionName;

		public Cyrotor.FixedPoint FameScoreAtBeginning;

		public Cyrotor.StaticString[] LegacyTraitsName;

		public enum StartType
		{
			None = 0,
			KickStart_Tres = 1,
			Normal = 2,
			Trancendence = 3,
			Transcendance = 4,
		}

		public int StartingTurn;
	}
}
