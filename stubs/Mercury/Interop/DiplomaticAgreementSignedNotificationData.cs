// Stand-in for the game's interop type DiplomaticAgreementSignedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticAgreementSignedNotificationData
	{
		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.AgreementCategory SignedAgreementCategory;

		public int SignedAgreementsLevel;
	}
}
