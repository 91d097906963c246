// Stand-in for the game's interop type AllianceStartedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AllianceStartedNotificationData
	{
		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
