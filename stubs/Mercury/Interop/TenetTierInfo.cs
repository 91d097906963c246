// Stand-in for the game's interop type TenetTierInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TenetTierInfo
	{
		public Cyrotor.Mercury.Interop.TenetTierInfo[] Data;

		public int Length;

		public int NumberOfTenets;
	}
}
