// Stand-in for the game's interop type LogEvent_TerritoryOwnerChanged.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LogEvent_TerritoryOwnerChanged : Timelapse.IEnumarable
	{
		public int EmpireIndex;

		public int TerritoryIndex;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
