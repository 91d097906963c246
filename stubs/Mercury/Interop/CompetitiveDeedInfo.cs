// Stand-in for the game's interop type CompetitiveDeedInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CompetitiveDeedInfo
	{
		public bool CanBeWonBy(object arg0)
		{
			return default(bool);
		}

		public Cyrotor.StaticString CompetitiveDeedDefinitionName;

		public int DeedDefinitionName;

		public enum DeedType
		{
			None = 0,
			NaturalWonder = 1,
			NotSpecified = 2,
			Unique = 3,
		}

		public int ElementIndex;

		public Cyrotor.StaticString ElementName;

		public Cyrotor.FixedPoint FameReward;

		public int FindWinningTurn(int arg0)
		{
			return default(int);
		}

		public bool IsActive;

		public bool IsWonBy(int arg0)
		{
			return default(bool);
		}

		public int NumberOfWinningMajorEmpires;

		public Cyrotor.Mercury.Interop.CompetitiveDeedInfo.DeedType Type;

		public int[] WinningMajorEmpireIndices;
	}
}
