// Stand-in for the game's interop type YourMoraleLowNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct YourMoraleLowNotificationData
	{
		public Cyrotor.FixedPoint MoralAmount;

		public int OtherEmpireIndex;
	}
}
