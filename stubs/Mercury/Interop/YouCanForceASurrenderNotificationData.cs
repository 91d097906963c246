// Stand-in for the game's interop type YouCanForceASurrenderNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct YouCanForceASurrenderNotificationData
	{
		public int OtherEmpireIndex;
	}
}
