// Stand-in for the game's interop type MilitaryAgreementsDowngradedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MilitaryAgreementsDowngradedNotificationData
	{
		public System.Enum NewMilitaryAgreementsLevel;

		public System.Enum OldMilitaryAgreementsLevel;

		public int OtherEmpireIndex;
	}
}
