// Stand-in for the game's interop type LogEvent_EraStarEarned.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_EraStarEarned : Timelapse.IEnumarable
	{
		public int EmpireIndex;
	}
}
