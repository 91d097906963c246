// Stand-in for the game's interop type AllianceEndedBetweenThirdPartiesNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AllianceEndedBetweenThirdPartiesNotificationData
	{
		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
