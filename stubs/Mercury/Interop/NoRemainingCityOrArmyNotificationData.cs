// Stand-in for the game's interop type NoRemainingCityOrArmyNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NoRemainingCityOrArmyNotificationData
	{
		public int VictorEmpireIndex;
	}
}
