// Stand-in for the game's interop type WarEndedBetweenThirdPartiesNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarEndedBetweenThirdPartiesNotificationData
	{
		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
