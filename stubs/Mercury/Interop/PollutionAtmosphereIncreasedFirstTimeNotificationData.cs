// Stand-in for the game's interop type PollutionAtmosphereIncreasedFirstTimeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PollutionAtmosphereIncreasedFirstTimeNotificationData
	{
		public object AppliedStatusName;

		public object FameGained;

		public object TopPolluterIndex;

	}
}
