// Stand-in for the game's interop type LogEvent_FactionChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_FactionChanged : Timelapse.IEnumarable
	{
	}
}
