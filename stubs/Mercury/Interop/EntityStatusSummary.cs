// Stand-in for the game's interop type EntityStatusSummary.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EntityStatusSummary
	{
		public void CopyTo(ref Cyrotor.Mercury.Interop.EntityStatusSummary.StatusCategoryInfo[] arg0)
		{
		}

		public int Count;

		public Cyrotor.Mercury.Interop.EntityStatusSummary.StatusCategoryInfo[] Data;

		public int VisibleCount;


		public partial struct StatusCategoryInfo
		{
			public bool AllStatusAreTimedOut;

			public Cyrotor.StaticString CategoryName;

			public bool Hidden;

			public int RemainingTurns;

			public bool ShouldBeShownInBattleUI;
		}
	}
}
