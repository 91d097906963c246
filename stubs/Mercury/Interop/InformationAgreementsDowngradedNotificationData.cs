// Stand-in for the game's interop type InformationAgreementsDowngradedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct InformationAgreementsDowngradedNotificationData
	{
		public System.Enum NewInformationAgreementsLevel;

		public System.Enum OldInformationAgreementsLevel;

		public int OtherEmpireIndex;
	}
}
