// Stand-in for the game's interop type PollutionAtmosphereIncreasedFirstTimeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PollutionAtmosphereIncreasedFirstTimeNotificationData
	{
		public Cyrotor.StaticString AppliedStatusName;

		public Cyrotor.FixedPoint FameGained;

		public int TopPolluterIndex;
	}
}
