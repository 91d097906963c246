// Stand-in for the game's interop type DioceseInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DioceseInfo
	{
		public Cyrotor.Mercury.Interop.DioceseInfo[] Data;

		public int FollowerCount;

		public int Frame;

		public int InfluencedTerritoryCount;
	}
}
