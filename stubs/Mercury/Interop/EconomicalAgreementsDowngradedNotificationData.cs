// Stand-in for the game's interop type EconomicalAgreementsDowngradedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EconomicalAgreementsDowngradedNotificationData
	{
		public System.Enum NewEconomicalAgreementsLevel;

		public System.Enum OldEconomicalAgreementsLevel;

		public int OtherEmpireIndex;
	}
}
