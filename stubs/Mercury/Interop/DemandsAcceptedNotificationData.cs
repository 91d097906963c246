// Stand-in for the game's interop type DemandsAcceptedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DemandsAcceptedNotificationData
	{
		public int DemandsCount;

		public int OtherEmpireIndex;
	}
}
