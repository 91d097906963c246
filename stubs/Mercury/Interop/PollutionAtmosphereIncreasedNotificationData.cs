// Stand-in for the game's interop type PollutionAtmosphereIncreasedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PollutionAtmosphereIncreasedNotificationData
	{
		public Cyrotor.StaticString AppliedStatusName;

		public int TopPolluterIndex;
	}
}
