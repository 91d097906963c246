// Stand-in for the game's interop type WarEndedByWhitePeaceNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarEndedByWhitePeaceNotificationData
	{
		public int OtherEmpireIndex;
	}
}
