// Stand-in for the game's interop type CulturalAgreementsDowngradedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CulturalAgreementsDowngradedNotificationData
	{
		public System.Enum NewCulturalAgreementsLevel;

		public System.Enum OldCulturalAgreementsLevel;

		public int OtherEmpireIndex;
	}
}
