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

		public static object DeedType;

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

		public object Type;

		public object WinningMajorEmpireIndices;
	}
}
