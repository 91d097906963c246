// Stand-in for the game's interop type WarEndedBySurrenderNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarEndedBySurrenderNotificationData
	{
		public int OtherEmpireIndex;
	}
}
