// Stand-in for the game's interop type DiplomaticAgreementRefusedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticAgreementRefusedNotificationData
	{
		public string AgreementCategory;

		public int CurrentAgreementsLevel;

		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
