// Stand-in for the game's interop type LogEvent_DiplomaticStateChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_DiplomaticStateChanged : Timelapse.IEnumarable
	{
		public int EmpireIndex;

		public int OtherEmpireIndex;
	}
}
