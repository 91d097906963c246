// Stand-in for the game's interop type OpponentMoraleLowNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OpponentMoraleLowNotificationData
	{
		public int MoralAmount;

		public int OtherEmpireIndex;
	}
}
