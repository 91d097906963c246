// Stand-in for the game's interop type PollutionTerritoryIncreasedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PollutionTerritoryIncreasedNotificationData
	{
		public Cyrotor.StaticString StatusApplied;

		public int TerritoryIndex;
	}
}
