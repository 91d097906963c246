// Stand-in for the game's interop type TenetTierInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TenetTierInfo
	{
		public int NumberOfTenets;

		public int RequiredFollowerCount;
	}
}
