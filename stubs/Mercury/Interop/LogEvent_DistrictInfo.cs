// Stand-in for the game's interop type LogEvent_DistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_DistrictInfo : Timelapse.IEnumarable
	{
		public Cyrotor.StaticString DistrictDefinitionName;

		public int EmpireBits;

		public int TileIndex;
	}
}
