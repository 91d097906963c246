// Stand-in for the game's interop type TenetInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TenetInfo
	{
		public int LockedByReligion;

		public int PreviousTenetIndex;

		public Cyrotor.StaticString TenetDefinitionName;

		public int TierIndex;
	}
}
