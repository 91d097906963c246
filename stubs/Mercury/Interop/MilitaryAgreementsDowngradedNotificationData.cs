// Stand-in for the game's interop type MilitaryAgreementsDowngradedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class MilitaryAgreementsDowngradedNotificationData
	{
		public object NewMilitaryAgreementsLevel;

		public object OldMilitaryAgreementsLevel;

		public object OtherEmpireIndex;

	}
}
