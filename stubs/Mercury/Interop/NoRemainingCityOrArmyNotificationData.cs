// Stand-in for the game's interop type NoRemainingCityOrArmyNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NoRemainingCityOrArmyNotificationData
	{
		public int VictorEmpireIndex;
	}
}
