// Stand-in for the game's interop type ArtilleryStrikeReportEntityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArtilleryStrikeReportEntityInfo
	{
		public ulong EntityGuid;

		public float HealthRatio;
	}
}
