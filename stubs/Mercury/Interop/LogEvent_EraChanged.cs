// Stand-in for the game's interop type LogEvent_EraChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_EraChanged : Timelapse.IEnumarable
	{
		public int EmpireIndex;

		public int EraIndex;

		public Cyrotor.StaticString FactionDefinitionName;
	}
}
